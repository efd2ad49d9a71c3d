/*
 * Holds the application-wide state in one eagerly created instance reached through Instance. That
 * state covers the current process step, connection and firmware text, the latest and previous
 * robot positions, gain and trim data, 40 motion slots, 4 scenario slots and per-motion play
 * counts. Most properties are plain getters and setters. Changing NowProsess fires the subscribed
 * process-change handlers, and setting NowPos keeps the prior value in OldPos.
 */
namespace StartupRMC2
{
    public class DisplayState
    {
        //プロセス名定義
        public enum Prosess { INTRO, CONNECT, TRIM, HOME, END }

        //現在のプロセス
        private Prosess nowProsess;
        /// <summary>
        /// Starts as INTRO, the enum's zero value. The setter invokes the handlers on every
        /// assignment, even when the value is unchanged, and passes no arguments, so handlers must
        /// read NowProsess themselves.
        /// </summary>
        public Prosess NowProsess
        {
            get { return nowProsess; }
            set { nowProsess = value; NotifyProcessChangeEvent?.Invoke(); }
        }

        /// <summary>
        /// Null until a handler subscribes; setting NowProsess with no subscriber raises nothing.
        /// </summary>
        private StateChangedEventHandler NotifyProcessChangeEvent = null;

        private string firmVerStr = "[Please Connect to Robot]";
        //COM名
        private string comName = "";
        //POSにモーションデータを格納
        private Position nowPos = new Position();
        //前のPOSに格納されていたモーションデータ
        private Position oldPos = new Position();
        //ゲインゲット用のポジションクラス
        private GainPosition nowGain = new GainPosition();
        //モーションの最大数だけ格納する配列を格納
        private Motion[] nowMot = new Motion[40];
        //シナリオの最大数だけ格納する配列を格納
        private Scenario[] nowScen = new Scenario[4];
        //モーションの再生回数をID単位で格納しておく
        private int[] motCountList = new int[40];
        //トリムクラス格納用クラス
        private Trim nowTrim = new Trim();

        //プライベートコンストラクタ
        private DisplayState()
        {
            // Every motion and scenario slot is filled here, so indexing NowMot or NowScen finds
            // no null unless a caller replaces the arrays through the setters.
            for (int i = 0; i < 40; i++)
            {
                nowMot[i] = new Motion();
            }
            for (int i = 0; i < 4; i++)
            {
                nowScen[i] = new Scenario();
            }
        }

        /// <summary>
        /// Built by the static initializer, and with the constructor private this is the only
        /// instance the class creates.
        /// </summary>
        private static DisplayState instance = new DisplayState();
        //インスタンス取得用プロパティ
        public static DisplayState Instance
        {
            get { return instance; }
        }

        //デリゲートを利用してプロセス変更通知
        public event StateChangedEventHandler NotifyProcessChange
        {
            // The custom accessors forward subscriptions to the private delegate field, so the
            // NowProsess setter can invoke that field directly.
            add { NotifyProcessChangeEvent += value; }
            remove { NotifyProcessChangeEvent -= value; }
        }

        //各値プロパティ
        public string FirmVerStr
        {
            get { return firmVerStr; }
            set { firmVerStr = value; }
        }

        public string ComName
        {
            get { return comName; }
            set { comName = value; }
        }

        private bool isMotFormShowed = false;
        public bool IsMotFormShowed
        {
            get { return isMotFormShowed; }
            set { isMotFormShowed = value; }
        }

        private bool isScenFromShowed = false;
        public bool IsScenFromShowed
        {
            get { return isScenFromShowed; }
            set { isScenFromShowed = value; }
        }

        private bool isConnected = false;
        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; }
        }

        public Position NowPos
        {
            get { return nowPos; }
            set
            {
                // OldPos changes only when the new position differs by value, so assigning an
                // equal copy leaves it untouched. OldPos then refers to the object that was
                // current, not to a copy, so later edits to that object show through OldPos.
                if (!nowPos.Equals(value)) oldPos = nowPos;
                nowPos = value;
            }
        }

        public Position OldPos
        {
            get { return oldPos; }
            set { oldPos = value; }
        }

        public GainPosition NowGain
        {
            get { return nowGain; }
            set { nowGain = value; }
        }

        private int motIndex;
        public int MotIndex
        {
            get { return motIndex; }
            set { motIndex = value; }
        }

        public Motion[] NowMot
        {
            get { return nowMot; }
            set { nowMot = value; }
        }

        private int scenIndex;
        public int ScenIndex
        {
            get { return scenIndex; }
            set { scenIndex = value; }
        }

        public Scenario[] NowScen
        {
            get { return nowScen; }
            set { nowScen = value; }
        }

        /// <summary>
        /// Indexed by motion ID, with 40 entries that all start at zero.
        /// </summary>
        public int[] MotCountList
        {
            get { return motCountList; }
            set { motCountList = value; }
        }

        public Trim NowTrim
        {
            get { return nowTrim; }
            set { nowTrim = value; }
        }
    }
}
