/*
 * Holds 24 integer channel trims, zero by default, and renders them as one comma-separated line
 * for FileManager to save and parse.
 */
using System.Linq;
using System.Text;

namespace RMC2
{
	/// <summary>
	/// トリムデータ
	/// </summary>
	public class Trim
	{
		private int[] pos = new int[24];
		public int[] Pos
		{
			get { return pos; }
			set { pos = value; }
		}
		public Trim()
		{
			for (int i = 0; i < 24; i++)
			{
				pos[i] = 0;
			}
		}
		/// <summary>
		/// Keeps the caller's array rather than copying it.
		/// </summary>
		public Trim(int[] srcPos)
		{
			Pos = srcPos;
		}
		public override string ToString()
		{
			int counter = 0;
			StringBuilder sb = new StringBuilder();
			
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
