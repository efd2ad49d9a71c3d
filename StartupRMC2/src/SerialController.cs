/*
 * Drives serial communication with the robot through one RK01SC instance that it shares with
 * ProgressDialog. Bulk operations, such as reading or writing motions, scenarios, home position
 * and trim, run inside a modal ProgressDialog and are refused with a busy message while a send
 * thread is alive. Live requests (position, trim, motion or scenario playback) are stored in next*
 * fields with a changed flag, and the 100 ms timer is started. Each tick starts a thread running
 * Run, which sends one pending request under a lock on the target, and a tick with nothing pending
 * stops the timer. Failures on these paths are reported through NotifyCommunicationFail.
 */
using RMC2;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace StartupRMC2
{
    /// <summary>
    /// 通信が失敗しました
    /// </summary>
    public delegate void IrregularEndEventHandler();

	/// <summary>
	/// PCからの位置情報を変更しました
	/// </summary>
	/// <param name="pos"></param>
	public delegate void PositionChangeEventHandler(AbstractPosition pos);

	/// <summary>
	/// ロボットの現在のステートが変更しました
	/// </summary>
	public delegate void StateChangedEventHandler();

    internal class SerialController
	{

		#region 変数・列挙対・プロパティ

        private const string BusyMessage = "Attualmente in comunicazione con il Robot. Prego riprovare tra alcuni secondi.";

        public event IrregularEndEventHandler NotifyCommunicationFail;

		/// <summary>
		/// Created eagerly; the constructor is private, so Instance is the only way to reach it,
		/// and every caller shares the same queue flags and timer.
		/// </summary>
		private static SerialController instance = new SerialController();

		/// <summary>
		/// The same object is handed to every ProgressDialog opened here; Run and SendPosNow lock
		/// on it.
		/// </summary>
		private RK01SC target = new RK01SC();

		/// <summary>
		/// The timer won't start a new thread while this one is alive, and the bulk commands refuse
		/// to run while it is.
		/// </summary>
		public Thread sendThread;

		private System.Timers.Timer sbTimer;

		/// <summary>
		/// Each next* field holds the latest request of its kind, and its flag marks it unsent; a
		/// newer request made before the send overwrites the older one, so only the last reaches
		/// the robot.
		/// </summary>
		private Position nextPos = new Position();
        private bool nextPosChanged = false;

		private Trim nextTrim = new Trim();
        private bool nextTrimChanged = false;

        private byte nextPlayMot = 0;
        private bool nextPlayMotChanged = false;

        private byte nextPlayScen = 0;
        private bool nextPlayScenChanged = false;

        public static SerialController Instance
        {
            get { return instance; }
        }

		#endregion

        #region コンストラクタ・デストラクタ

        // Constructor is called only once.
        private SerialController()
        {
            // Initializing Timer but inactive.
            InitServerBaseTimer(false, 100); //interval = 100ms = 0.1s
        }

        #endregion

		#region メソッド

        private void InitServerBaseTimer(bool start, int interval)
        {
            // １、インスタンス生成
            sbTimer = new System.Timers.Timer();
            // ２、時間間隔の__ms毎に実行(1000ms==1秒)
            sbTimer.Interval = interval;
            // ３、Elapsedイベントハンドラ（デリケート）を追加
            sbTimer.Elapsed += new ElapsedEventHandler(this.myElapsed);
            // ４、Elapsedイベントの発生有効
            sbTimer.Enabled = start;
        }

        private bool IsSending()
        {
            return sendThread != null && sendThread.IsAlive;
        }

        private void ShowProgress(ProgressDialog.Command command)
        {
            ProgressDialog dialog = new ProgressDialog(command, target);
            dialog.NotifyCommunicationFail += NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
        }

        public bool Open(string com_name)
        {
            // Any port already open is closed before the name changes; an exception from OpenPort
            // is swallowed and reported only as false.
            if (target.IsOpen)
                target.ClosePort();

            target.PortName = com_name;
            try
            {
                target.OpenPort();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void Connect()
        {
            ShowProgress(ProgressDialog.Command.CONNECT);
        }

        public bool Close()
        {
            // Returns true without doing anything when the port is already closed.
            if (!target.IsOpen)
                return true;

            // Closes the port, then stops a live send thread and the timer; an exception at any
            // step skips the remaining steps and gives false.
            try
            {
                target.ClosePort();
                if (IsSending())
                    sendThread.Abort();
                if (sbTimer.Enabled)
                    sbTimer.Enabled = false;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void SetTrimQueue(Trim trim)
        {
            nextTrim = trim;
            nextTrimChanged = true;
            if (!sbTimer.Enabled)
                sbTimer.Enabled = true;
        }

        private void SendTrim()
        {
            try
            {
                // A nonzero return from WriteTrim counts as failure, just as an exception does.
                if (target.WriteTrim(nextTrim) != 0)
                    NotifyCommunicationFail();
            }
            catch
            {
                NotifyCommunicationFail();
            }
        }

        public void GetPos()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            ShowProgress(ProgressDialog.Command.GETPOS);
        }

        public void SetPosQueue(Position pos)
        {
            nextPos = pos;
            nextPosChanged = true;
            // While a send thread is alive and the timer runs, the flag alone is enough for the
            // request to be picked up.
            if (IsSending() && sbTimer.Enabled)
                return;
            if (!sbTimer.Enabled)
                sbTimer.Enabled = true;
        }

        /// <summary>
        /// Bypasses the queue and the send thread, so it runs on the caller's thread; a queued
        /// send in progress is waited for, since both use the shared port buffers.
        /// </summary>
        public void SendPosNow(Position pos)
        {
            try
            {
                int result;
                lock (target)
                    result = target.SetPos(pos);
                // Any nonzero result counts as failure.
                if (result != 0)
                    NotifyCommunicationFail();
            }
            catch
            {
                NotifyCommunicationFail();
            }
        }

        /// <summary>
        /// Called only from Run, which already holds the lock on target.
        /// </summary>
        private void SendPos()
        {
            try
            {
                if (target.SetPos(nextPos) != 0)
                    NotifyCommunicationFail();
            }
            catch
            {
                NotifyCommunicationFail();
            }
        }

        public void ReadMot()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            ShowProgress(ProgressDialog.Command.READ_MOT);
        }

        public void WriteMot()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            ShowProgress(ProgressDialog.Command.WRITE_MOT);
        }

        public void ReadHomePos()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            ShowProgress(ProgressDialog.Command.READ_HOME);
        }

        public void WriteHomePos(bool sync)
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            // With sync set, the warning about handling the robot is skipped and a different
            // command is sent.
            if (sync)
            {
                ShowProgress(ProgressDialog.Command.WRITE_HOME_SYNC);
                return;
            }
            MessageBox.Show("Prendersi cura del Robot sollevandolo, fate attenzione alle dita ! ", "Attenzione e cautela");
            ShowProgress(ProgressDialog.Command.WRITE_HOME);
        }

        public void SendHomePos()
        {
            // Builds a Position from 0 and target.Home and queues it, so it replaces any pending
            // position and goes out through the timer like any other.
            SetPosQueue(new Position(0, target.Home));
        }

        public void SetPlayMotQueue(byte motNo)
        {
            nextPlayMot = motNo;
            nextPlayMotChanged = true;
            if (!sbTimer.Enabled)
                sbTimer.Enabled = true;
        }

        /// <summary>
        /// Here only -1 counts as failure, whereas SetPos and WriteTrim fail on any nonzero value;
        /// other results are passed back to the caller.
        /// </summary>
        private int PlayMot()
        {
            try
            {
                int result = target.PlayMot(nextPlayMot);
                if (result == -1)
                    NotifyCommunicationFail();
                return result;
            }
            catch
            {
                NotifyCommunicationFail();
                return -1;
            }
        }

        public void SetPlayScenQueue(byte scenNo)
        {
            nextPlayScen = scenNo;
            nextPlayScenChanged = true;
            if (!sbTimer.Enabled)
                sbTimer.Enabled = true;
        }

        private int PlayScen()
        {
            try
            {
                int result = target.PlayScen(nextPlayScen);
                if (result == -1)
                    NotifyCommunicationFail();
                return result;
            }
            catch
            {
                NotifyCommunicationFail();
                return -1;
            }
        }

        public void ReadScen()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            ShowProgress(ProgressDialog.Command.READ_SCEN);
        }

        public void WriteScen()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            ShowProgress(ProgressDialog.Command.WRITE_SCEN);
        }

        public void ReadTrim()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            // The robot moves during this command, so the warning comes before the dialog opens.
            MessageBox.Show("Prendersi cura del Robot, si muoverà in una nuova posizione per la regolazione e calibrazione", "Attenzione alle dita !");
            ShowProgress(ProgressDialog.Command.READ_TRIM);
        }

        public void ReadMotCountList()
        {
            if (IsSending())
            {
                MessageBox.Show(BusyMessage);
                return;
            }
            ShowProgress(ProgressDialog.Command.READ_MOTCOUNT_LIST);
        }

        /// <summary>
        /// Sends one pending request; position first, then trim,
        /// motion playback and scenario playback.
        /// </summary>
        public void Run()
        {
            // Only the first set flag in this order is handled per call. With a position and a
            // trim both pending, this run sends the position, and the thread started on a later
            // tick sends the trim.
            lock (target)
            {
                if (nextPosChanged)
                {
                    // The flag is cleared before sending, so a request that arrives during the
                    // send sets it again and is picked up later.
                    nextPosChanged = false;
                    SendPos();
                }
                else if (nextTrimChanged)
                {
                    nextTrimChanged = false;
                    SendTrim();
                }
                else if (nextPlayMotChanged)
                {
                    nextPlayMotChanged = false;
                    PlayMot();
                }
                else if (nextPlayScenChanged)
                {
                    nextPlayScenChanged = false;
                    PlayScen();
                }
            }
        }

        /// <summary>
        /// About half-duplex communication between PC and ROBOT,
        /// one motion needs 5 - 30 ms to send and receive data.
        /// The subsequent request of sending will be delayed for a while.
        /// So, while requests are pending, this event creates a new thread
        /// to send the next request, unless a sending thread is still alive.
        /// Requests made meantime are stored in stock variables and
        /// transported from PC to ROBOT by a later thread.
        /// When no request is pending, the timer is stopped.
        /// </summary> 
        private void myElapsed(object sender, ElapsedEventArgs e)
        {
            // この中はタイマーのタイムアップで呼び出される
            if (nextPosChanged || nextTrimChanged || nextPlayMotChanged || nextPlayScenChanged)
            {
                // A tick that finds the previous thread still alive leaves the flags set and waits
                // for the next tick, 100 ms later.
                if (sendThread != null && sendThread.IsAlive)
                    return;

                // Run executes on its own thread, so the timer callback returns at once.
                sendThread = new Thread(Run);
                sendThread.Start();
            }
            else
            {
                // The timer stops itself once nothing is pending; any of the Set*Queue methods
                // starts it again.
                sbTimer.Enabled = false;
            }
        }
		#endregion
	}
}
