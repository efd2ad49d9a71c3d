/*
 * Defines a robot pose as a speed byte plus 24 position bytes, built on an abstract base that
 * holds only the speed. A Position can be built or refilled from a speed and a 24-byte array, or
 * from one packed buffer whose first byte is the speed. It compares by value, which is what lets
 * DisplayState detect a changed pose.
 */
using System;
using System.Text;

namespace StartupRMC2
{
	public abstract class AbstractPosition
	{
		protected byte speed;
        public byte Speed
        {
            get { return speed; }
            set { speed = value; }
        }
		
		public override string ToString(){
			string str = "APOS SPD:" + Speed.ToString();
			return str;
		}
	}
	
    public class Position:AbstractPosition
    {
		
		
		private byte[] pos=new byte[24];
        public byte[] Pos
        {
            get { return pos; }
            set { pos = value; }
        }

		
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Position()
        {
			speed = 0;
            // Only indexes 0 to 19 are set to 90, and indexes 20 to 23 keep the array default of
            // 0.
            for (int i = 0; i < 20; i++)
            {
			    pos[i] = 90;
            }
		}

        /// <summary>
        /// オーバーロードコンストラクタ
        /// </summary>
        /// <param name="spd_data">スピードデータ</param>
        /// <param name="pos_data">ポジションデータ</param>
        public Position(byte spd_data, byte[] pos_data)
        {
            speed = spd_data;
            Array.Copy( pos_data, pos, 24);
        }

        /// <summary>
        /// オーバーロードコンストラクタ
        /// </summary>
        /// <param name="data">スピード＋ポジション データ</param>
        public Position(byte[] data)
        {
            speed = data[0];
            // The buffer must hold at least 25 bytes, with byte 0 as the speed and bytes 1 to 24
            // becoming Pos. A shorter buffer makes Array.Copy throw.
            Array.Copy( data, 1, pos, 0, 24);
        }

        public void SetData(byte[] data)
        {
            speed = data[0];
            Array.Copy( data, 1, pos, 0, 24);
        }

        public void SetData(byte spd_data, byte[] pos_data)
        {
            speed = spd_data;
            Array.Copy( pos_data,pos , 24);
        }

        //同クラスのObjectが引数だった場合の同値判定
        public override bool Equals(object obj)
        {
            // An object of any other runtime type, a subclass included, is never equal. The loop
            // below checks all 24 bytes without stopping early.
            if (obj == null || this.GetType() != obj.GetType()) return false;
            Position codeObj = (Position)obj;
			//speed判定
            bool eqs = (this.Speed == codeObj.Speed);
            for (int i = 0; i < 24; i++)
            {
				//pos判定(and演算をしながら格納していくため少しトリッキーな記述方法)
                eqs &= this.Pos[i] == codeObj.Pos[i];
            }
            return eqs;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// オーバーライドしたToStringメソッド
        /// </summary>
        /// <returns>整形された文字列</returns>
        public override string ToString()
        {
			int count = 0;
            StringBuilder sb = new StringBuilder();
			// Output is the speed, then the 24 values, all comma-separated and ending in a
			// newline. For a default Position that is 0, twenty 90s, then 0, 0, 0, 0.
			sb.Append(speed + ", ");
            foreach (int i in pos)
            {
                count++;
                if (count != 24)
                {
                    sb.Append(i + ", ");
                }
                else
                {
                    sb.Append(i + "\n");
                }
            }
            return sb.ToString();
        }
    }
    
}
