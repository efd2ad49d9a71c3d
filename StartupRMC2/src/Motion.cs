/*
 * Stores an ordered list of up to 40 positions for one motion and renders them as comma-separated
 * text. Each entry is either a Position or another AbstractPosition. SetData replaces the whole
 * list and AddData appends one entry, and both stop at the cap.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace StartupRMC2
{
    public class Motion
    {
	
        /// <summary>
        /// モーション最大数 
        /// </summary>
        private const int MAX_POS = 40;

        private List<AbstractPosition> posList = new List<AbstractPosition>();
        public List<AbstractPosition> PosList
        {
            get { return posList; }
            set { posList = value; }
        }

       

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Motion()
        {
			posList.Clear();
        }
		

        /// <summary>
        /// ポジション情報を登録
        /// </summary>
        /// <param name="pos">Position型</param>
        /// <remarks>
        /// MAX_POSでポジション最大数を越えた場合は切り上げられる
        /// </remarks>
        public void SetData(AbstractPosition[] pos)
        {
			// Clearing first makes this call replace the list rather than extend it. With 50 input
			// entries only the first 40 are kept, and an empty array leaves the list empty.
			posList.Clear();
            int count = 0;
            foreach (AbstractPosition par in pos)
            {
                count++;
                posList.Add(par);
                if (count >= MAX_POS) break;
            }
        }

        /// <summary>
        /// ポジションデータを登録
        /// </summary>
        /// <param name="pos">Position型</param>
        public void AddData(AbstractPosition pos)
        {
            // Once 40 entries are held, further positions are dropped without notice.
            if (posList.Count < MAX_POS)
            {
                posList.Add(pos);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (posList.Count > 0)
            {
                for (int i = 0; i < posList.Count; i++)
                {
                    // Each output line is the index, the speed, then 24 values separated by commas
                    // and ending in a newline. Any entry that is not a Position is cast to
                    // GainPosition.
                    sb.Append(i.ToString()+","+posList[i].Speed.ToString()+",");
                    if(posList[i] is Position){
						Position pos = (Position)posList[i];
						for (int j = 0; j < 24; j++)
						{
							if (j == 23)
							{
								sb.Append(pos.Pos[j].ToString() + "\n");
							}
							else
							{
								sb.Append(pos.Pos[j].ToString()+",");
							}
						}
					}else{
						GainPosition gPos = (GainPosition)posList[i];
						for (int j = 0; j < 24; j++)
						{
							if (j == 23)
							{
								sb.Append(gPos.Pos[j].ToString() + "\n");
							}
							else
							{
								sb.Append(gPos.Pos[j].ToString()+",");
							}
						}
					}
                }
                return sb.ToString();
            }
            else
            {
                return "NO POSITION IN THIS MOTION";
            }
        }
    }
}
