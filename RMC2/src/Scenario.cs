/*
 * Holds the ordered motion numbers of one scenario, at most 200 of them, and turns them into text.
 * AddData appends one number until the limit is reached and then ignores further calls. ToString
 * writes one "index,motion" line per entry, or a fixed message when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RMC2
{
    /// <summary>
    /// シナリオクラス
    /// </summary>
    public class Scenario
    {
        /// <value>
        /// モーション用バッファ最大数
        /// </value>
        private const int MAX_MOT = 200;

        /// <value>
        /// モーション用バッファリスト
        /// </value>
        public List<int> MotList { get { return this.motList; } set { this.motList = value; } }

        /// <value>
        /// モーション用バッファリスト
        /// </value>
        private List<int> motList = new List<int>();

        /// <summary>
        /// シナリオ用バッファを初期化するコンストラクタ．
        /// </summary>
        public Scenario()
        {
            this.motList.Clear();
        }

        /// <summary>
        /// シナリオ用キューにモーションを追加する．
        /// </summary>
        /// <param name="motNo">追加するモーションNo</param>
        public void AddData(int motNo)
        {
            //データ上限チェック
            if (this.motList.Count < MAX_MOT)
            {
                // The motion number is not range-checked here, and additions beyond 200 are
                // dropped without notice.
                this.motList.Add(motNo);
                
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
            if (this.motList.Count > 0)
            {
                for (int i=0; i<this.motList.Count; i++)
                {
                    // If motion 7 is stored at position 2, this writes "2,7" followed by a
                    // newline.
                    sb.Append(i.ToString() + "," + this.motList[i].ToString() + "\n");
                }
                return sb.ToString();
            }
            else
            {
                return "NO MOTION IN THIS SCENARIO";
            }
        }
    }
}
