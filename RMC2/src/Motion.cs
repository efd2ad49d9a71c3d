/*
 * Holds the ordered positions of one motion, at most 40 of them, and turns them into text. SetData
 * replaces the whole list from an array, and AddData appends one position; both stop at the limit
 * without signalling anything. ToString writes one line per entry with its index, speed and 24
 * joint values, and reads any entry that is not a Position as a GainPosition.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RMC2
{
    //モーションクラス
    public class Motion
    {
		/// <value>
		/// モーション用バッファ最大数
		/// </value>
		private const int MAX_POS = 40;
       
        /// <value>
        /// モーション用バッファリスト
        /// </value>
        public List<AbstractPosition> PosList { get { return this.posList; } set { this.posList = value; } }

        /// <value>
        /// モーション用バッファリスト
        /// </value>
        private List<AbstractPosition> posList = new List<AbstractPosition>();


        /// <summary>
        /// モーション用バッファを初期化するコンストラクタ．
        /// </summary>
		public Motion()
		{
			this.posList.Clear();
		}

        //ポジション配列をまとめて設定する
        public void SetData(AbstractPosition[] pos)
        {
			// Clearing first makes SetData a replacement rather than an append, so an empty array
			// leaves the motion empty.
			this.posList.Clear();
            int i = 0;
            foreach (AbstractPosition p in pos)
            {
				// The count is raised before the limit test, so an array of 50 positions keeps
				// entries 0 to 39 and drops the other 10.
				i++;
				this.posList.Add(p);
				//配列数が上限に達したとき中止する．
				if (i >= MAX_POS)
				{
					return;
				}
			}
			return;
		}

        /// <summary>
        /// モーション用キューにポジションを追加する．
        ///</summary>>
        ///<param name="pos">Position which you want to add</param>

        public void AddData(AbstractPosition pos)
		{
			//データ上限チェック
			if (this.posList.Count < MAX_POS)
			{
                // Once 40 positions are held, further calls are ignored without any error or
                // return value.
                this.posList.Add(pos);
			}
		}

        /// <summary>
        /// モーションデータを文字列化する．
        /// </summary>
        /// <returns>モーション情報の文字列</returns>
		public override String ToString()
		{
			//文字列ビルダの初期化
			StringBuilder sb = new StringBuilder();
			//データが存在する場合
			if (this.posList.Count > 0)
			{
				//データ分を出力する．
				for(int i=0; i<this.posList.Count; i++)
				{
					// Each line starts with the index and the speed, so entry 3 with speed 20
					// begins "3,20,".
					sb.Append(i.ToString() + "," + this.posList[i].Speed.ToString()+",");

					if(this.posList[i] is Position)
					{
						Position po=(Position)this.posList[i];
						for(int j=0;j<24;j++)
						{
							// Joint 23 is the 24th and last value, so it ends the line with a
							// newline instead of a comma.
							if (j == 23)
							{
								sb.Append(po.Pos[j].ToString() + "\n");
							}
							else
							{
								sb.Append(po.Pos[j].ToString() + ",");
							}
						}
					}
					else
					{
						GainPosition po=(GainPosition)this.posList[i];
						for(int j=0;j<24;j++)
						{
							if (j == 23)
							{
								sb.Append(po.Pos[j].ToString() + "\n");
							}
							else
							{
								sb.Append(po.Pos[j].ToString() + ",");
							}
						}
					}
				}
				return sb.ToString();
			}
			//存在しない場合
			else
			{	
				// An empty motion yields this fixed message, not an empty string.
				return "NO POSITION IN THIS MOTION";
			}
		}
    }
}
