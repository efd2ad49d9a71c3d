/*
 * Holds a speed and 24 integer channel values. Both constructors zero every channel and then, like
 * SetData, write only channels 12, 13, 17 and 18. ToString prints the speed, a colon, then all 24
 * values.
 */
using System.Text;
using RMC2;
namespace StartupRMC2
{
    public class GainPosition : AbstractPosition
    {
		/// <summary>
		/// サーボ位置、スピードを管理します
		/// </summary>

		public int[] Pos
		{
			get { return pos; }
			// SetData and the four-channel constructor write up to index 18, so an assigned array
			// needs at least 19 elements.
			set { pos = value; }
		}

		private int[] pos = new int[24];

		public GainPosition()
		{
			speed = 10;
			for(int i=0;i<24;i++)
			{ 
				pos[i]=0;
			}
		}

		public GainPosition(byte spd_data, int ch12, int ch13, int ch17, int ch18)
		{
			speed = spd_data;
			for(int i=0;i<24;i++)
			{ 
				pos[i]=0;
			}
			pos[12]=ch12;
			pos[13]=ch13;
			pos[17]=ch17;
			pos[18]=ch18;
		}

		public void SetData(byte spd_data, int ch12, int ch13, int ch17, int ch18)
		{
			speed = spd_data;
			pos[12]=ch12;
			pos[13]=ch13;
			pos[17]=ch17;
			pos[18]=ch18;
		}

        public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(speed + " : ");
            foreach (int p in pos)
            {
				sb.Append(p + " ");
			}
			return sb.ToString();
		}
    }
}
