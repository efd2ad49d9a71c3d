/*
 * Single shared object that carries requests from the GUI to the RK01SC robot driver. Position,
 * trim, play-motion and play-scenario requests only store a value and set a flag, then switch on a
 * 300 ms timer. On each tick, if any flag is set, a background thread runs Run, which sends one
 * pending command while holding a lock on the driver. Interactive operations such as connecting,
 * reading or writing motions, scenarios, home position and trim are refused while that thread is
 * alive; otherwise they run in a modal ProgressDialog that uses the same driver. Failures, whether
 * a -1 reply or an exception, are reported through NotifyCommunicationFail.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Timers;

namespace RMC2
{
    /// <summary>
    /// ドライバとGUIのI/Oを取り次ぐクラス
    /// </summary>
    internal class SerialController
    {
        /// <summary>
        /// Created eagerly, and the constructor is private, so Instance is the only way to reach
        /// the controller. Its timer exists from the start but stays off.
        /// </summary>
        private static SerialController instance = new SerialController();

        /// <summary>
        /// 通信エラー発生を通知する際に用いられるイベント．
        /// </summary>
        public event IrregularEndEventHandler NotifyCommunicationFail;

        /// <summary>
        /// The single background sender. When it is non-null and alive, a send is in progress;
        /// myElapsed and the dialog methods check this before touching the driver.
        /// </summary>
        private Thread sendThread = null;
        
        //タイマー割り込みを調べる
        private System.Timers.Timer sbTimer;

	    /// <summary>
	    /// One driver is shared by queued sends, SendPosNow and every ProgressDialog. RK01SC keeps
	    /// a single transmit buffer and a single receive buffer across all of its commands, so two
	    /// commands must not overlap.
	    /// </summary>
	    private RK01SC target = new RK01SC();

        //次送信コマンドのフラグ
        private bool nextPosChanged = false;
        /// <summary>
        /// Each flag is set by its Set...Queue method and cleared by Run just before that command
        /// is sent.
        /// </summary>
        private bool nextTrimChanged = false;
        private bool nextPlayMotChanged = false;
        private bool nextPlayScenChanged = false;
        
        /// <summary>
        /// Only the latest value is kept. If a position is queued twice before a tick, only the
        /// second one is sent.
        /// </summary>
        private Position nextPos = new Position();

        private Trim nextTrim = new Trim();
        
        private byte nextPlayMot = 0;

        private byte nextPlayScen = 0;

        //タイマー処理
        private void InitServerBaseTimer(bool start, int interval)
        {
            // A System.Timers timer raises Elapsed on a thread-pool thread, not the UI thread.
            this.sbTimer = new System.Timers.Timer();										//System.Timers

            this.sbTimer.Interval = interval;									//作動間隔(ミリ秒単位)

            this.sbTimer.Elapsed	+= new System.Timers.ElapsedEventHandler(this.myElapsed);	//作動間隔を越えたらmyElapsedを呼ぶ

            // The constructor passes false, so the timer starts with the first queued command.
            // Only Close switches it off again; with no flags set, the ticks do nothing.
            this.sbTimer.Enabled	 = start;												//startがtrueなら即開始
        }

        //スレッドアクションの基本操作をタイマーにつなげる．
        private void myElapsed(Object sender, ElapsedEventArgs e)
        {
            //次送信コマンドに変更があるとき，別スレッドでそれを実行する．
            if (this.nextPosChanged == true || this.nextTrimChanged == true || this.nextPlayMotChanged == true || this.nextPlayScenChanged == true)
            {
                //前回のスレッドが処理中なら，何もせずにメソッドを抜ける．
                if (sendThread != null)
                {
                    if (sendThread.IsAlive)
                    {
                        // The pending flag stays set when a tick is skipped, so the command is
                        // retried on the next tick, 300 ms later.
                        return;
                    }
                }
                //それ以外の場合，新規にスレッドを立ち上げ処理を開始する．
                this.sendThread = new Thread(new ThreadStart(Run));
                // Each thread sends one command. If a position and a trim are both pending, the
                // first tick sends the position and a later tick sends the trim.
                this.sendThread.Start();
            }
        }
        
        //コンストラクタ（インスタンス化）
        private SerialController()
        {
            // The timer ticks every 300 ms but stays off until the first request is queued.
            InitServerBaseTimer(false, 300);
        }

        //インスタンスの取得
        public static SerialController Instance
        {
            get { return instance; }
        }

        public bool Open(String com_name)
        {
            // The open port is closed first because SerialPort does not accept a new PortName
            // while it is open; this lets the caller switch ports.
            if (this.target.IsOpen == true)
            {
                this.target.ClosePort();
            }
            this.target.PortName = com_name;
            try
            {
                this.target.OpenPort();
            }
            catch
            {
                // Any failure to open the port, such as a missing or busy port, is reported only
                // as false.
                return false;
            }
            return true;
        }

        public void Connect()
        {
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.CONNECT,
                target);
            // Adding this event's delegate copies the handlers subscribed now; handlers added
            // later do not reach this dialog.
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            // ShowDialog blocks until the dialog closes, so Dispose runs only after the operation
            // ends.
            dialog.ShowDialog();
            dialog.Dispose();
        }

        public bool Close()
        {
            if (this.target.IsOpen == true)
            {
                try
                {
                    // The port is closed before the sender thread is aborted and the timer is
                    // stopped. An exception at any step returns false; if the port was already
                    // closed, nothing else is touched and true is returned.
                    this.target.ClosePort();
                    if (this.sendThread != null && this.sendThread.IsAlive == true)
                    {
                        this.sendThread.Abort();
                    }
                    if (this.sbTimer.Enabled == true)
                    {
                        this.sbTimer.Enabled = false;
                    }
                }
                catch
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        public void SetTrimQueue(Trim trim)
	    {
            this.nextTrim = trim;
		    // Unlike SetPosQueue, this does not look at the sender thread; a busy thread only
		    // makes the tick skip and retry.
		    this.nextTrimChanged = true;
		    if(this.sbTimer.Enabled == false)
		    {
			    this.sbTimer.Enabled = true;
		    }
	    }

        //TryCatch系文
        private void SendTrim()
        {
            int ret = 0;
            try             //実行……を試す基本文
            {
                // WriteTrim returns -1 when the reply is not ACK and throws on timeout; both cases
                // raise the same event, on the background thread.
                ret = this.target.WriteTrim(this.nextTrim);
                if (ret == -1)
                {
                    this.NotifyCommunicationFail();
                }
            }
            catch			//実行……とは言ったものの上手く行かないことを考えて
            {
                //例外イベント
                this.NotifyCommunicationFail();
            }
        }

        public void GetPos()
	    {
            // The dialog would drive the same port and buffers as the background sender, so the
            // request is refused with a message instead.
            if (this.sendThread != null && this.sendThread.IsAlive == true)
            {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare tra un paio di secondi.");
                return;
            }
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.GETPOS,target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
		    dialog.Dispose();
	    }

        public void SetPosQueue(Position pos)
        {
            this.nextPos = pos;
            // The flag is set even while the sender is busy. The early return below only skips
            // enabling the timer, which, once on, picks this value up on a later tick.
            this.nextPosChanged = true;
            //送信スレッドが処理中の間はスルー
            if (this.sendThread != null && this.sendThread.IsAlive == true)
            {
                return;
            }
            //タイマー発火
            if (this.sbTimer.Enabled == false)
            {
                this.sbTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Sends on the calling thread; a background send in progress is waited for, since both
        /// use the shared port buffers.
        /// </summary>
        public void SendPosNow(Position pos)
        {
            int rvalue = 0;
            try
            {
                // Run locks the same object, so a background send in progress finishes before this
                // one starts.
                lock (this.target)
                {
                    // This runs on the caller's thread. With the driver defaults of 100 retries at
                    // 30 ms each, a robot that never answers blocks here for about 3000 ms before
                    // the timeout exception.
                    rvalue = this.target.SetPos(pos);
                }
                if (rvalue == -1)
                {
                    this.NotifyCommunicationFail();
                }
            }
            catch
            {
                this.NotifyCommunicationFail();
            }
        }

        private void SendPos()
        {
            int rvalue = 0;
            try
            {
                // Called only from Run inside its lock, so it reads whatever nextPos holds when
                // the thread gets there.
                rvalue = this.target.SetPos(this.nextPos);
                if (rvalue == -1)
                {
                    this.NotifyCommunicationFail();
                }
            }
            catch
            {
                this.NotifyCommunicationFail();
            }
        }

        public void ReadMot()
	    {
            if(this.sendThread != null && this.sendThread.IsAlive == true)
            {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
                return;
            }
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.READ_MOT, target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
        }
        public void WriteMot()
        {
            if (this.sendThread != null && this.sendThread.IsAlive == true)
            {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
                return;
            }
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.WRITE_MOT, target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
        }
        public void ReadHomePos()
        {
            if (this.sendThread != null && this.sendThread.IsAlive == true)
            {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
                return;
            }
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.READ_HOME, target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
        }
        public void WriteHomePos(Boolean sync)
	    {
		    if(this.sendThread != null && this.sendThread.IsAlive == true)
		    {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
			    return;
		    }
		    // With sync true, the dialog runs without a warning. Otherwise the user is first
		    // warned that the robot will change position.
		    if(sync == true)
		    {
			    ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.WRITE_HOME_SYNC, target);
			    dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
			    dialog.ShowDialog();
			    dialog.Dispose();
	    		return;			
		    }
		    else
		    {
			    MessageBox.Show("Si prega di prendersi cura del robot, si sposta di posizione - vedi finestra","Attenzione");
			    ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.WRITE_HOME, target);
			    dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
			    dialog.ShowDialog();
			    dialog.Dispose();
		    }			
	    }
	
        public void SendHomePos()
        {
            // The driver's Home is 24 zero bytes until a ReadHomePos on the driver succeeds; after
            // that it holds the last home read, sent here at speed 0 through the normal queue.
            this.SetPosQueue(new Position(0, this.target.Home));
        }

        //モーション再生設定
        public void SetPlayMotQueue(byte motNo)
	    {
            this.nextPlayMot = motNo;
		    this.nextPlayMotChanged = true;
		    if(this.sbTimer.Enabled == false)
		    {
			    this.sbTimer.Enabled = true;
		    }
	    }
	    //TryCatch系文
        private int PlayMot()
        {
            int rvalue = 0;
            try
            {
                // Both a non-ACK reply and an exception produce -1 and raise the event.
                rvalue = this.target.PlayMot(this.nextPlayMot);
                if (rvalue == -1)
                {
                    this.NotifyCommunicationFail();
                }
                return rvalue;
            }
            catch
            {
                this.NotifyCommunicationFail();
                return -1;
            }
        }

        //シナリオ再生設定
        public void SetPlayScenQueue(byte scenNo)
	    {
            this.nextPlayScen = scenNo;
		    this.nextPlayScenChanged = true;
		    if (this.sbTimer.Enabled == false)
		    {
			    this.sbTimer.Enabled = true;
		    }
	    }
	    //TryCatch系文
        private int PlayScen()
        {
            int rvalue = 0;
            try
            {
                rvalue = this.target.PlayScen(this.nextPlayScen);
                if (rvalue == -1)
                {
                    this.NotifyCommunicationFail();
                }
                return rvalue;
            }
            catch
            {
                this.NotifyCommunicationFail();
                return -1;
            }
        }

        //シナリオ関係の処理呼び出し
	    public void ReadScen()
	    {
            if (this.sendThread != null && this.sendThread.IsAlive == true)				//送る前に確認
            {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
                return;
                    
            }
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.READ_SCEN, target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
        }
	    public void WriteScen()
	    {
		    if(this.sendThread != null && this.sendThread.IsAlive == true)		//送る前に確認
		    {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
			    return;
		    }
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.WRITE_SCEN, target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
	    }

        public void ReadTrim()
	    {
		    if(this.sendThread != null && this.sendThread.IsAlive == true)		//送る前に確認
		    {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
			    return;
		    }
            // This warns that the robot will move for calibration before the trim read is started.
            MessageBox.Show("Prego prendersi cura del Robot, si muoverà di posiozne per la regolazione di calibrazione.", "Attenzione");
            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.READ_TRIM, target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
	    }
        public void ReadMotCountList()
        {
            if (this.sendThread != null && this.sendThread.IsAlive == true)			//送る前に確認
            {
                MessageBox.Show("Ora è in comunicazione con il robot. Riprovare dopo un paio di secondi.");
                return;
            }

            ProgressDialog dialog = new ProgressDialog(ProgressDialog.Command.READ_MOTCOUNT_LIST, target);
            dialog.NotifyCommunicationFail += this.NotifyCommunicationFail;
            dialog.ShowDialog();
            dialog.Dispose();
        }

        public void Run()
        {
            // The lock makes this run one command at a time, in step with SendPosNow.
            lock (this.target)
            {
                //ポジションに変更があった場合，ポジションを書き込む．
                if(this.nextPosChanged == true)
                {
                    // The flag is cleared before sending, so a position queued during the send
                    // sets it again and goes out on a later tick instead of being lost.
                    this.nextPosChanged = false;
                    this.SendPos();
                }
                //トリムに変更があった場合，トリムを書き込む．
                else if (this.nextTrimChanged == true)
                {
                    this.nextTrimChanged = false;
                    this.SendTrim();
                }	
                //モーション再生に変更があった場合，それを要求する．
                else if (this.nextPlayMotChanged == true)
                {
                    this.nextPlayMotChanged = false;
                    this.PlayMot();
                }
                //シナリオ再生に変更があった場合，それを要求する．
                else if (this.nextPlayScenChanged == true)
                {
                    this.nextPlayScenChanged = false;
                    this.PlayScen();
                }
            }
        }
    }
}
