using System;
using System.Linq;
using System.Text;

namespace RMC2
{
	/// <summary>
	/// ポジションフレーム
	/// </summary>
	public class Position:AbstractPosition
	{
		/// <summary>
		/// チャンネル出力
		/// </summary>
		private byte[] pos = new byte[24];
		/// <summary>
		/// チャンネル出力データ
		/// </summary>
		public byte[] Pos
		{
			get { return pos; }
			set { pos = value; }
		}
		/// <summary>
		/// ポジションクラスのデフォルトコンストラクタ
		/// </summary>
		public Position()
		{
			speed = 0x00;
			// Only channels 0 to 19 are set to 90; channels 20 to 23 keep the array default of 0.
			for (int i = 0; i < 20; i++)
			{
				pos[i] = 90;
			}
		}
		/// <summary>
		/// ポジションクラスのコンストラクタ(スピード、ポジションを個別に設定する)
		/// </summary>
		/// <param name="spd_data">スピードデータ</param>
		/// <param name="pos_data">チャンネル出力データ</param>
		public Position(byte spd_data, byte[] pos_data)
		{
			speed = spd_data;
			// Copies exactly 24 bytes, so pos_data shorter than 24 throws; longer data is cut off.
			Array.Copy(pos_data, pos, 24);
		}
		/// <summary>
		/// ポジションクラスのコンストラクタ(一斉に設定する)
		/// </summary>
		/// <param name="data">スピードデータと、チャンネル出力データ</param>
		public Position(byte[] data)
		{
			speed = data[0];
			// Index 0 is speed and indices 1 to 24 are channels, so data needs at least 25 bytes.
			Array.Copy(data, 1, pos, 0, 24);
		}

		/// <summary>
		/// スピードとチャンネル出力のセット(一斉設定)
		/// </summary>
		/// <param name="data">先頭にスピード、続いて24チャンネル出力を持つデータ</param>
		public void SetData(byte [] data) {
			speed = data[0];
			Array.Copy(data, 1, pos, 0, 24);
		}
		/// <summary>
		/// スピードとチャンネル出力のセット(一斉設定)
		/// </summary>
		/// <param name="spd_data">セットしたいスピード</param>
		/// <param name="pos_data">セットしたい24チャンネル出力データ</param>
		public void SetData(byte spd_data, byte[] pos_data)
		{
			speed = spd_data;
			Array.Copy(pos_data, pos, 24);
		}

		/// <summary>
		/// ポジションが指定されたものと同一かどうかを判別するメソッド
		/// </summary>
		/// <param name="obj">比較するオブジェクト</param>
		/// <returns>同一かどうか</returns>
		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			Position tempPos = (Position)obj;

			// Equal only when speed and all 24 channels match.
			bool isSame = Speed == tempPos.Speed;
			for (int i = 0; i < 24;i++ )
			{
				isSame = isSame && (this.Pos[i] == tempPos.Pos[i]);
			}
			return isSame;

		}
		/// <summary>
		/// ハッシュコードを返す
		/// </summary>
		/// <returns>ハッシュコード</returns>
		public override int GetHashCode()
		{
			// Uses the base hash, so two Positions that Equal each other may still hash
			// differently.
			return base.GetHashCode();
		}
		/// <summary>
		/// データの文字列化
		/// </summary>
		/// <returns>スピードとチャンネル出力をカンマ区切りにした文字列</returns>
		public override string ToString()
		{
			int counter = 0;
			StringBuilder sb = new StringBuilder();
			sb.Append(speed + ", ");
			foreach (int value in pos)
			{
				counter++;
				if (counter != 24)
				{

					sb.Append(value + ", ");
				}
				else
				{
					sb.Append(value + "\n");

				}	
			}
			return sb.ToString();
		}
	}
}
