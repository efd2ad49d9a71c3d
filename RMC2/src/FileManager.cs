/*
 * Saves and loads positions, motions, scenarios and trims as UTF-8 text files that share one
 * layout: a type tag line, a column header line, then data rows produced by the object's ToString.
 * Each saver overwrites the target file and reports success as a bool. Each loader checks that the
 * first line contains its tag, discards the header, parses the rows, and returns null if the tag
 * is wrong or anything throws, closing the reader on every path. The position and trim loaders
 * read only the third line, while the motion and scenario loaders read every non-empty line after
 * the header.
 */
using System;
using System.Linq;
using System.Text;

namespace RMC2
{
	/// <summary>
	/// ファイル関連を担当する
	/// </summary>
	class FileManager
	{
		/// <summary>
		/// Private constructor: every member is static, so no instance is created.
		/// </summary>
		private FileManager()
		{

		}
		// ここからポジションデータのファイル関連メソッド
		/// <summary>
		/// ポジションデータファイルを保存する
		/// </summary>
		/// <param name="srcPos">保存するPositionクラス</param>
		/// <param name="fileName">フルパスファイル名</param>
		/// <returns>保存に成功したかどうか</returns>
		public static bool SavePosData(Position srcPos,string fileName)
		{
			string firstLine = "POSITION";
			string secondLine = "SPD,CH0,CH1,CH2,CH3,CH4,CH5,CH6,CH7,CH8,CH9,CH10,CH11,CH12,CH13,CH14,CH15,CH16,CH17,CH18,CH19,CH20,CH21,CH22,CH23";
			try
			{
				// Passing false truncates any existing file; if a write throws, the writer is still
				// closed and the method returns false.
				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false, Encoding.UTF8))
				{
					sw.WriteLine(firstLine);
					sw.WriteLine(secondLine);
					sw.Flush();

					// Position.ToString ends in a newline and WriteLine adds another, so the file
					// ends with an empty line; the loader reads only the third line and never sees
					// it.
					sw.WriteLine(srcPos.ToString());
					sw.Flush();

					sw.Close();
				}
			}
			catch
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// ポジションデータファイルを読み込む
		/// </summary>
		/// <param name="fileName">フルパスファイル名</param>
		/// <returns>ポジションデータ（失敗した場合はnull）</returns>
		public static Position LoadPosData(string fileName)
		{
			string oneLine;
			string[] temp;
			byte[] savedByte;
			System.IO.StreamReader sr = null;
			int i;
			Position _returnPos;
			try
			{
				temp = new string[0];
				savedByte = new byte[25];
				sr = new System.IO.StreamReader(fileName, Encoding.UTF8);

				oneLine = sr.ReadLine();

				// An empty file makes ReadLine return null, so Contains throws and the catch
				// returns null; a wrong tag returns null before any parsing.
				if (!oneLine.Contains("POSITION"))
				{
					sr.Close();
					return null;
				}

				oneLine = sr.ReadLine();
				oneLine = sr.ReadLine();
				// The row is written as "speed, ch0, ..., ch23"; Split(',') leaves a leading space
				// on each field, which byte.Parse accepts. Values outside 0 to 255, non-numbers or
				// fewer than 25 fields throw and end in null.
				temp = oneLine.Split(',');
				for (i = 0; i < 25; i++)
				{
					savedByte[i] = byte.Parse(temp[i]);
				}
				sr.Close();
				_returnPos = new Position(savedByte);
			}
			catch
			{
				if (sr != null) sr.Close();
				_returnPos = null;
			}


			return _returnPos;
		}
		// ここからモーションデータのファイル関連メソッド
		/// <summary>
		/// モーションデータファイルを保存する
		/// </summary>
		/// <param name="srcMot">保存するMotionクラス</param>
		/// <param name="fileName">フルパスファイル名</param>
		/// <returns>保存に成功したかどうか</returns>
		public static bool SaveMotData(Motion srcMot, string fileName)
		{
			string firstLine = "MOTION";
			string secondLine = "NO,SPD,CH0,CH1,CH2,CH3,CH4,CH5,CH6,CH7,CH8,CH9,CH10,CH11,CH12,CH13,CH14,CH15,CH16,CH17,CH18,CH19,CH20,CH21,CH22,CH23";

			try
			{
				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false, Encoding.UTF8))
				{
					sw.WriteLine(firstLine);
					sw.WriteLine(secondLine);
					sw.Flush();

					sw.WriteLine(srcMot.ToString());
					sw.Flush();

					sw.Close();
				}
			}
			catch
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// モーションデータファイルを読み込む
		/// </summary>
		/// <param name="fileName">フルパスファイル名</param>
		/// <returns>モーションデータ（失敗した場合はnull）</returns>
		public static Motion LoadMotData(string fileName)
		{
			System.IO.StreamReader sr = null;
			try
			{
				Motion retMot = new Motion();
				string oneLine;
				string[] temp = new string[0];
				int[] savedInt = new int[25];

				sr = new System.IO.StreamReader(fileName, System.Text.Encoding.UTF8);



				oneLine = sr.ReadLine();

				if (!oneLine.Contains("MOTION"))
				{
					sr.Close();
					return null;
				}

				oneLine = sr.ReadLine();

				// Reads rows until end of file; empty lines, such as the one left by a trailing
				// newline, are skipped rather than parsed.
				while ((oneLine = sr.ReadLine()) != null)
				{
					if (oneLine.Length > 0)
					{
						temp = oneLine.Split(',');
						for (int i = 0; i < 25; i++)
						{
							// Field 0 is the row number from the NO column and is skipped, so
							// savedInt holds speed followed by CH0 to CH23.
							savedInt[i] = int.Parse(temp[i + 1]);
						}
						// A speed field of 0x0a or 0x0b marks a gain row rather than a pose; only
						// speed and CH12, CH13, CH17, CH18 (fields 13, 14, 18, 19) are passed on.
						if ((savedInt[0] == 0x0a) || (savedInt[0] == 0x0b))
						{
							GainPosition _gainPos = new GainPosition((byte)savedInt[0], savedInt[13], savedInt[14], savedInt[18], savedInt[19]);
							retMot.AddData(_gainPos);
						}
						else
						{
							// Pose rows keep speed at index 0, the layout the Position(byte[])
							// constructor expects.
							byte[] tempByte = new byte[25];
							for (int i = 0; i < 25; i++)
							{
								tempByte[i] = (byte)savedInt[i];
							}
							Position _perseDataPos = new Position(tempByte);
							retMot.AddData(_perseDataPos);
						}
					}
				}
				sr.Close();
				return retMot;

			}
			catch
			{
				if (sr != null) sr.Close();
				return null;
			}
		}
		// ここからシナリオデータのファイル関連メソッド
		/// <summary>
		/// シナリオデータファイルを保存する
		/// </summary>
		/// <param name="srcScen">保存するScenarioクラス</param>
		/// <param name="fileName">フルパスファイル名</param>
		/// <returns>保存に成功したかどうか</returns>
		public static bool SaveScenData(Scenario srcScen, string fileName)
		{
			string firstLine = "SCENARIO";
			string secondLine = "INDEX,MOTION_NO";

			try
			{
				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false, Encoding.UTF8))
				{
					sw.WriteLine(firstLine);
					sw.WriteLine(secondLine);
					sw.Flush();

					// Written under the INDEX,MOTION_NO header; the loader takes only the second
					// field of each row.
					sw.WriteLine(srcScen.ToString());
					sw.Flush();

					sw.Close();
				}
			}
			catch
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// シナリオデータファイルを読み込む
		/// </summary>
		/// <param name="fileName">フルパスファイル名</param>
		/// <returns>シナリオデータ（失敗した場合はnull）</returns>
		public static Scenario LoadScenData(string fileName)
		{
			System.IO.StreamReader sr = null;
			try
			{
				Scenario retScen = new Scenario();
				string oneLine;
				string[] temp = new string[0];

				sr = new System.IO.StreamReader(fileName, System.Text.Encoding.UTF8);

				oneLine = sr.ReadLine();

				if (!oneLine.Contains("SCENARIO"))
				{
					sr.Close();
					return null;
				}

				oneLine = sr.ReadLine();

				while ((oneLine = sr.ReadLine()) != null)
				{
					if (oneLine.Length > 0)
					{
						temp = oneLine.Split(',');
						// Only MOTION_NO is used and the INDEX column is ignored, so rows are
						// added in file order whatever their index values.
						retScen.AddData(int.Parse(temp[1]));
					}
				}
				sr.Close();
				return retScen;
			}
			catch
			{
				if (sr != null) sr.Close();
				return null;
			}
		}
		// ここからトリムデータのファイル関連メソッド
		/// <summary>
		/// トリムデータを保存する
		/// </summary>
		/// <param name="srcTrim">保存する内容</param>
		/// <param name="fileName">保存ファイル名</param>
		/// <returns>保存に成功したかどうか</returns>
		public static bool SaveTrimData(Trim srcTrim, string fileName)
		{
			string firstLine = "TRIM";
			string secondLine = "CH0,CH1,CH2,CH3,CH4,CH5,CH6,CH7,CH8,CH9,CH10,CH11,CH12,CH13,CH14,CH15,CH16,CH17,CH18,CH19,CH20,CH21,CH22,CH23";

			try
			{
				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false, Encoding.UTF8))
				{
					sw.WriteLine(firstLine);
					sw.WriteLine(secondLine);
					sw.Flush();

					// Trim rows have no speed column, so exactly 24 values follow the header.
					sw.WriteLine(srcTrim.ToString());
					sw.Flush();

					sw.Close();
				}
			}
			catch
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// トリムデータを開く
		/// </summary>
		/// <param name="fileName">保存ファイル名</param>
		/// <returns>トリムデータ（失敗した場合はnull）</returns>
		public static Trim LoadTrimData(string fileName)
		{
			string oneLine;
			string[] temp = new string[0];
			int[] savedInt;
			System.IO.StreamReader sr = null;
			int i;
			Trim _returnTrim;
			try
			{
				temp = new string[0];
				savedInt = new int[24];
				sr = new System.IO.StreamReader(fileName, Encoding.UTF8);

				oneLine = sr.ReadLine();

				if (!oneLine.Contains("TRIM"))
				{
					sr.Close();
					return null;
				}

				oneLine = sr.ReadLine();
				oneLine = sr.ReadLine();
				temp = oneLine.Split(',');
				// Fields 0 to 23 map straight to CH0 to CH23; int.Parse accepts signed values, so
				// negative trims load, and any fields after the 24th are ignored.
				for (i = 0; i < 24; i++)
				{
					savedInt[i] = int.Parse(temp[i]);
				}
				sr.Close();
				// The parsed array is handed to Trim directly and becomes its Pos.
				_returnTrim = new Trim(savedInt);
			}
			catch
			{
				if (sr != null) sr.Close();
				_returnTrim = null;
			}


			return _returnTrim; 
		}
	}
}
