/*
 * Holds a snapshot of the display state: whether the motion-timing and scenario forms are shown,
 * the face position, the relax gain, the motion and scenario arrays with their current indices,
 * and the MotPlayable flag array. SetData fills every field at once from a DisplayState, and the
 * properties let each value be read back or replaced singly. No logic runs beyond assignment, so
 * the snapshot is only as consistent as the DisplayState it was taken from.
 */
namespace RMC2
{
    /// <summary>バックアップデータのクラス</summary>
    public class Backup
    {

        /// <summary>モーションタイミング表示フォームが表示されている</summary>
        private bool isMotFormShowed;
        /// <summary>シナリオ表示フォームが表示されている</summary>
        private bool isScenFromShowed;

        private int motIndex;       // 動作中モーションの番号
        private int scenIndex;    // 動作中の台詞の番号

        /// <summary>表情部の位置</summary>
        private Position nowPos = new Position();
        /// <summary>リラックスゲイン</summary>
        private GainPosition nowGain = new GainPosition();

        /// <summary>モーション配列</summary>
        private Motion[] nowMot = new Motion[40];
        /// <summary>
        /// Starts with the same length as nowMot, 40, but SetData replaces it with the
        /// DisplayState's array, so that length is not kept afterwards.
        /// </summary>
        private bool[] motPlayable = new bool[40];
        /// <summary>シナリオ配列</summary>
        private Scenario[] nowScen = new Scenario[4];



        /// <summary>コンストラクタ</summary>
        public Backup()
        {

        }


        /// <summary>
        /// バックアップにデータをセットする
        /// </summary>
        /// <param name="ds">表示状態</param>
        public void SetData(DisplayState ds)
        {

            // Both form-visibility flags are copied first so a restore can reopen the same forms.
            isMotFormShowed = ds.IsMotFormShowed;
            isScenFromShowed = ds.IsScenFromShowed;


            // ポジションを変化させる
            nowPos = ds.NowPos;
            nowGain = ds.NowGain;


            // The index is stored as given; nothing here checks it against the length of NowMot.
            motIndex = ds.MotIndex;
            // Stores the array reference returned by ds.NowMot without copying elements, so if the
            // DisplayState hands out its own array, later edits there also show in this backup.
            nowMot = ds.NowMot;
            motPlayable = ds.MotPlayable;

            scenIndex = ds.ScenIndex;
            // Same as nowMot: the scenario array reference is taken over, replacing the initial
            // four-element array.
            nowScen = ds.NowScen;

        }


        #region get/set
        /// <summary>モーションタイミング表示フォームが表示されている</summary>
        public bool IsMotFormShowed {
            
            get { return isMotFormShowed; }
            set { isMotFormShowed = value; }
        }
        /// <summary>シナリオ表示フォームが表示されている</summary>
        public bool IsScenFromShowed {
            
            get { return isScenFromShowed; }
            set { isScenFromShowed = value; }
        }

        /// <summary>表情部の位置</summary>
        public Position NowPos {
            
            get { return nowPos; }
            set { nowPos = value; }
        }
        /// <summary>リラックスゲイン</summary>
        public GainPosition NowGain {
            
            get { return nowGain; }
            set { nowGain = value; }
        }


        /// <summary>動作中モーションの番号</summary>
        public int MotIndex {
            
            get { return motIndex; }
            set { motIndex = value; }
        }

        /// <summary>モーション配列</summary>
        public Motion[] NowMot {
            
            get { return nowMot; }
            set { nowMot = value; }
        }
        public bool[] MotPlayable {
            
            get { return motPlayable; }
            set { motPlayable = value; }
        }



        /// <summary>動作中の台詞の番号</summary>
        public int ScenIndex {
            
            get { return scenIndex; }
            set { scenIndex = value; }
        }

        /// <summary>シナリオ配列</summary>
        public Scenario[] NowScen {
            
            get { return nowScen; }
            set { nowScen = value; }
        }
        #endregion

    }
}
