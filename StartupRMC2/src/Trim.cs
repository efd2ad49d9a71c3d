/*
 * Holds 24 integer trim values, zero by default, and formats them as one comma-separated line.
 */
using System.Text;

namespace StartupRMC2
{
    /// <summary>
    /// トリムを扱うクラス
    /// </summary>
    public class Trim
    {
		private int[] pos = new int[24];

		public int[] Pos
		{
			get { return pos; }
			set { pos = value; }
		}

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        /// <remarks>
        /// 全ての関節角が０で初期化される
        /// </remarks>
        public Trim()
        {
			for(int i=0;i<24;i++){
				pos[i]=0;
			}
        }

        /// <summary>
        /// オーバーロードコンストラクタ
        /// </summary>
        /// <param name="srcPos">初期化に用いるトリム情報</param>
        public Trim(int[] srcPos)
        {
            // Stores the caller's array itself, so later changes through either reference are
            // shared. ToString ends the line only at the 24th value, so an array of another length
            // prints with no final newline or with one partway through.
            Pos = srcPos;
        }

        /// <summary>
        /// オーバライドしたToString
        /// </summary>
        /// <returns>表形式の文字列に整形されたトリム情報</returns>
        public override string ToString()
        {
            int count = 0;
            StringBuilder sb = new StringBuilder();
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
