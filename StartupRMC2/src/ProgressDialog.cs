/*
 * Runs one communication job with the RK01SC target on a BackgroundWorker and shows its progress
 * in a small form. The Command passed to the constructor chooses the job: on Load,
 * SelectDoWorkEventHandler attaches the matching DoWork handler and sets the label, and then the
 * worker starts. Each handler waits one second, calls the target on the worker thread, reports
 * progress, and stores what it reads in the shared DisplayState.Instance. On failure, the connect
 * job puts a message in e.Result, and the other jobs raise NotifyCommunicationFail. When the
 * worker finishes, the result text is shown and the form closes; bgAlive blocks any earlier close.
 */
namespace StartupRMC2
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using RMC2;

    public class ProgressDialog : Form
    {
        /// <summary>
        /// Backing delegate for NotifyCommunicationFail. Every job except the connect job invokes
        /// it from the worker thread, so subscribers run off the UI thread.
        /// </summary>
        private IrregularEndEventHandler isFailInCommunication;
        /// <summary>
        /// Has no DoWork handler until SelectDoWorkEventHandler attaches one; this dialog starts it
        /// once, in Load.
        /// </summary>
        private BackgroundWorker backgroundWorker1;
        /// <summary>
        /// True from just before RunWorkerAsync until RunWorkerCompleted.
        /// ProgressDialog_FormClosing reads it to refuse any close while a job is running.
        /// </summary>
        private bool bgAlive = false;
        private IContainer components = null;
        /// <summary>
        /// Set once by the constructor and read only by SelectDoWorkEventHandler.
        /// </summary>
        private ProgressDialog.Command nowCommand;
        private ProgressBar progressBar1;
        /// <summary>
        /// Device interface that every DoWork handler calls; its methods return null, a negative
        /// count or a non-zero code on failure.
        /// </summary>
        private RK01SC target;
        private Label label1;

        /// <summary>
        /// Callers subscribe here to learn that a job failed; the handler returns without setting
        /// e.Result, so the dialog then shows an empty label.
        /// </summary>
        public event IrregularEndEventHandler NotifyCommunicationFail
        {
            // Synchronized add and remove lock on the instance, so subscriptions made from
            // different threads do not overwrite each other's combined delegate.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.isFailInCommunication += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.isFailInCommunication -= value;
            }
        }

        /// <summary>
        /// Only stores the job and the device; nothing is sent until the form's Load event runs.
        /// </summary>
        public ProgressDialog(ProgressDialog.Command com, RK01SC rk01sc)
        {
            // Must run first because it creates backgroundWorker1 and label1, which
            // SelectDoWorkEventHandler uses later.
            this.InitializeComponent();
            this.nowCommand = com;
            this.target = rk01sc;
        }

        /// <summary>
        /// Maps each of the eleven Command values to one DoWork handler and an Italian status text.
        /// It must be called only once per worker, or the handler would be attached twice and the
        /// job would run twice.
        /// </summary>
        private void SelectDoWorkEventHandler()
        {
            switch (this.nowCommand)
            {
                case ProgressDialog.Command.CONNECT:
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_Connect);
                    this.label1.Text = "In Connessione...";
                    break;
                case ProgressDialog.Command.GETPOS:
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_GetPos);
                    this.label1.Text = "Prendi Posizione";
                    break;
                case ProgressDialog.Command.READ_HOME:
                    this.label1.Text = "lettura Home Position";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_ReadHome);
                    break;
                case ProgressDialog.Command.WRITE_HOME:
                    this.label1.Text = "La corrente posizione è caricata sul robot come Home Position.";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_WriteHome);
                    break;
                case ProgressDialog.Command.WRITE_HOME_SYNC:
                    this.label1.Text = "La corrente posizione è caricata sul robot come Home Position.";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_WriteHomeSync);
                    break;
                case ProgressDialog.Command.READ_MOT:
                    this.label1.Text = "lettura dati Movimento";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_ReadMot);
                    break;
                case ProgressDialog.Command.WRITE_MOT:
                    this.label1.Text = "Scrittura dati Movimento";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_WriteMot);
                    break;
                case ProgressDialog.Command.READ_MOTCOUNT_LIST:
                    this.label1.Text = "Lettura lista dati Movimento";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_ReadMotCountList);
                    break;
                case ProgressDialog.Command.READ_SCEN:
                    this.label1.Text = "Lettura dati Scenario";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_ReadScen);
                    break;
                case ProgressDialog.Command.WRITE_SCEN:
                    this.label1.Text = "Scrittura dati Scenario";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_WriteScen);
                    break;
                case ProgressDialog.Command.READ_TRIM:
                    this.label1.Text = "Lettura dati Calibrazione - Trim ";
                    this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork_ReadTrim);
                    break;
            }
        }
        /// <summary>
        /// Order matters here: the handler is attached before the worker starts, and bgAlive is set
        /// first so that a close request arriving during the job is cancelled.
        /// </summary>
        private void ProgressDialog_Load(object sender, EventArgs e)
        {
            this.SelectDoWorkEventHandler();
            this.bgAlive = true;
            this.backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Splits the version on dots, parses each part as an int, and accepts only major 1, minor
        /// 1 and patch 0 to 9. Example: "1.1.5" gives [1,1,5] and returns true; "1.2.0" and
        /// "1.1.10" return false.
        /// </summary>
        private bool CheckFirmVer(string firmVerStr)
        {
            string[] parts = firmVerStr.Split(new char[] { '.' });
            int[] ver = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // A non-numeric part makes int.Parse throw. In the connect job, that exception is
                // caught and reported as "Connessione Fallita".
                ver[i] = int.Parse(parts[i]);
            }
            // Fewer than three parts makes these index reads throw IndexOutOfRangeException, which
            // the connect job's catch also handles.
            return ((((ver[0] == 1) && (ver[1] == 1)) && (ver[2] >= 0)) && (ver[2] <= 9));
        }

        /// <summary>
        /// Connect sequence: wait, read the firmware version, check it, read the home position,
        /// then read the current position. Every failure sets IsConnected to false and returns a
        /// message through e.Result. IsConnected becomes true only at the end of the success path.
        /// </summary>
        private void bgWorker_DoWork_Connect(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            // Any exception from the device calls or from CheckFirmVer lands in the catch below
            // and is treated as a failed connection.
            try
            {
                //ファームバージョン読み出し
                //取得失敗時はnullが返る
                var firmVerStr = this.target.GetFirmwareVersion();
                if (firmVerStr == null)
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Connessione Fallita";
                    return;
                }

                // Stored before validation, so a rejected version still stays in
                // DisplayState.FirmVerStr.
                DisplayState.Instance.FirmVerStr = firmVerStr;

                // Progress milestones for this job are 30 after the version read, 60 after the
                // home read, 90 after the position read, and 100 at the end.
                worker.ReportProgress(30);
                //バージョン確認
                if (!CheckFirmVer(firmVerStr))
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Versione Firmware non valida";
                    MessageBox.Show("Versione Firmware non valida", "Errore");
                    return;
                }

                // ホームポジション読み出し
                Position homePos = target.ReadHomePos();
                // The home position is read only to confirm the link works; this job does not
                // store it.
                if (homePos == null)
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Connessione Fallita(impossibile prendere la Home Position)";
                    return;
                }
                worker.ReportProgress(60);

                //現在ポジション
                Position nowPos = target.GetPos();
                if (nowPos == null)
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Connessione Fallita(Impossimbile prendere ora le Posizioni)";
                    return;
                }
                // NowPos is replaced only once the read has returned a non-null value.
                DisplayState.Instance.NowPos = nowPos;

                worker.ReportProgress(90);
            }
            catch
            {
                DisplayState.Instance.IsConnected = false;
                e.Result = "Connessione Fallita";
                return;
            }

            // Reached only when the try block completes without an early return.
            worker.ReportProgress(100);
            e.Result = "Connessione OK!";
            DisplayState.Instance.IsConnected = true;
        }

        /// <summary>
        /// Reads the current position into DisplayState.NowPos. A null read or an exception raises
        /// the failure event and leaves e.Result null.
        /// </summary>
        private void bgWorker_DoWork_GetPos(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            worker.ReportProgress(0);

            try
            {
                //現在ポジション取得
                Position posElement = target.GetPos();
                // A null return is the target's failure signal; NowPos keeps its previous value.
                if (posElement == null)
                {
                    // comunicazione fallita
                    isFailInCommunication.Invoke();
                    return;
                }

                worker.ReportProgress(50);

                DisplayState.Instance.NowPos = posElement;
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }
            worker.ReportProgress(100);
            e.Result = "Prelevata la Posizione COMPLETA!";

        }

        /// <summary>
        /// Reads the robot's home position and stores it in DisplayState.NowPos, replacing the
        /// current-position value held there.
        /// </summary>
        private void bgWorker_DoWork_ReadHome(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            worker.ReportProgress(0);

            try
            {
                // Informazione sulle posizioni dell home position
                Position posElement = target.ReadHomePos();
                if (posElement == null)
                {
                    // Comunicazione fallita
                    isFailInCommunication.Invoke();
                    return;
                }

                worker.ReportProgress(50);

                // Written into NowPos, not into target.Home; this job does not touch the local
                // Home copy.
                DisplayState.Instance.NowPos = posElement;
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }
            worker.ReportProgress(100);
            e.Result = "Lettura Home Position COMPLETA!";

        }

        /// <summary>
        /// Sends NowPos to the robot with SetPos, then issues SetHomePos, then copies NowPos into
        /// target.Home. Both device calls must return 0 before the local copy changes.
        /// </summary>
        private void bgWorker_DoWork_WriteHome(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            worker.ReportProgress(0);

            try
            {
                //現在ポジション設定
                int result = target.SetPos(DisplayState.Instance.NowPos);
                // A non-zero code from SetPos stops the job before SetHomePos is sent.
                if (result != 0)
                {
                    isFailInCommunication.Invoke();
                    return;
                }

                worker.ReportProgress(20);

                //ホームポジション設定
                result = target.SetHomePos();
                if (result != 0)
                {
                    isFailInCommunication.Invoke();
                    return;
                }

                worker.ReportProgress(60);

                //ホームポジション更新
                for (int i = 0; i < 24; i++)
                {
                    // Copies 24 entries, so NowPos.Pos and target.Home each need at least 24
                    // elements; a shorter array throws and is reported through the catch.
                    target.Home[i] = DisplayState.Instance.NowPos.Pos[i];
                }
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }

            //終了処理
            worker.ReportProgress(100);
            e.Result = "Scrittura Home Position COMPLETA!";
        }

        /// <summary>
        /// Same as the write-home job but without the SetPos step: SetHomePos is issued directly,
        /// and the local Home copy is still filled from NowPos.
        /// </summary>
        private void bgWorker_DoWork_WriteHomeSync(object sender, DoWorkEventArgs e)
        {
            // comunicazione待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            worker.ReportProgress(0);

            try
            {
                //ホームポジション設定
                int result = target.SetHomePos();
                if (result != 0)
                {
                    // comunicazione fallita
                    isFailInCommunication.Invoke();
                    return;
                }

                // Progress is 0, then 50 after SetHomePos, then 100.
                worker.ReportProgress(50);

                //ホームポジション更新
                for (int i = 0; i < 24; i++)
                {
                    target.Home[i] = DisplayState.Instance.NowPos.Pos[i];
                }
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }

            //終了処理
            worker.ReportProgress(100);
            e.Result = "Scrittura Home Position COMPLETA!";
        }

        //DisplayState.MotIndexで指定される動作に関する現在値を読み出しDisplayState.NowMotに
        //設定する。


        private void bgWorker_DoWork_ReadMot(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            // Reads every position of the motion at MotIndex into a new Motion, then stores it in
            // NowMot[MotIndex].
            worker.ReportProgress(0);

            try
            {
                // The index is cast to byte, so a MotIndex above 255 wraps; for example, 256
                // becomes motion 0.
                byte motNum = (byte)DisplayState.Instance.MotIndex;

                //ポジション数読み出し
                int num = target.ReadPosNum(motNum);
                // A negative position count means the read failed; nothing in DisplayState
                // changes.
                if (num < 0)
                {
                    isFailInCommunication.Invoke();
                    return;
                }

                worker.ReportProgress(20);

                // Built separately so that the stored motion is never partly filled.
                Motion rMot = new Motion();
                for (byte i = 0; i < num; i++)
                {
                    //        番地読み出し
                    AbstractPosition posElement = target.ReadPos(motNum, i);
                    if (posElement == null)
                    {
                        // comunicazione fallita
                        isFailInCommunication.Invoke();
                        return;
                    }
                    else
                    {
                        //       結果を格納
                        rMot.AddData(posElement);
                        // Maps reads onto 20 to 100 with integer division. Example with num=4:
                        // after reads i=0..3 it reports 20, 40, 60, 80, and then 100 after the
                        // loop.
                        worker.ReportProgress(20 + (i * 80) / num);
                    }
                }

                // Replaces the whole slot with a new Motion only when every position was read; a
                // failed read above ends the job with the old Motion in place.
                DisplayState.Instance.NowMot[motNum] = rMot;
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }

            //終了処理
            worker.ReportProgress(100);
            e.Result = "Lettura Movimento COMPLETA!";
        }

        //DisplayState.MotIndexで指定される動作に関する現在値を読み出しDisplayState.NowMotの内容を
        //書き込む。

        private void bgWorker_DoWork_WriteMot(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            // Writes NowMot[MotIndex] to the robot one position at a time, then writes the
            // position count.
            worker.ReportProgress(0);

            try
            {
                //書き込みデータの設定
                byte motNum = (byte)DisplayState.Instance.MotIndex;
                // Indexed by the byte-cast MotIndex, the same slot that the read-motion job fills.
                Motion writeMot = DisplayState.Instance.NowMot[motNum];

                //書込数を読み込み
                int size = writeMot.PosList.Count;
                int result = 0;

                //クリア状態への書込み
                if (size == 0)
                {
                    // An empty motion is written only as a count of 0; no positions are sent.
                    result = target.WritePosNum(motNum, 0);
                    if (result != 0)
                    {
                        //失敗処理
                        isFailInCommunication.Invoke();
                        return;
                    }

                    //正常終了処理
                    worker.ReportProgress(50);
                }
                else
                {
                    //要素数分繰り返す
                    for (byte i = 0; i < size; i++)
                    {
                        // Dispatches on the runtime type to the matching WritePos overload. Any
                        // AbstractPosition that is neither a GainPosition nor a Position fails the
                        // cast and is reported through the catch.
                        if (writeMot.PosList[i] is GainPosition)//ゲインタイプへの書込み
                        {
                            result = target.WritePos(motNum, i, (GainPosition)writeMot.PosList[i]);
                        }
                        else//通常タイプへの書込み
                        {
                            result = target.WritePos(motNum, i, (Position)writeMot.PosList[i]);
                        }

                        // Stops at the first non-zero code. Positions already written stay on the
                        // robot, and the count is not updated.
                        if (result != 0)
                        {
                            //失敗処理
                            isFailInCommunication.Invoke();
                            return;
                        }

                        //進捗状況の報告
                        worker.ReportProgress((i * 80) / size);
                    }

                    // The count is written last, only after every position write returned 0.
                    result = target.WritePosNum(motNum, (byte)writeMot.PosList.Count);
                    if (result != 0)
                    {
                        //失敗処理
                        isFailInCommunication.Invoke();
                        return;
                    }

                    //正常終了処理
                    worker.ReportProgress(100);
                }
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }

            //終了処理
            worker.ReportProgress(100);
            e.Result = "Scrittura movimento COMPLETA!";
        }

        //DisplayState.NowMotCountListに
        //動作データ要素数を格納する。

        private void bgWorker_DoWork_ReadMotCountList(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            // Reads the position count of each motion slot 0 to 39 into DisplayState.MotCountList.
            worker.ReportProgress(0);

            try
            {

                //読み出し
                int num = 0;
                // Fixed at 40 slots; progress uses i*100/40, so the last slot reports 97 before
                // the final 100.
                for (byte i = 0; i < 40; i++)
                {
                    num = target.ReadPosNum(i);
                    // Counts are stored as each slot is read, so a failure partway leaves earlier
                    // entries updated and later ones unchanged.
                    if (num < 0)
                    {
                        isFailInCommunication.Invoke();
                        return;
                    }

                    worker.ReportProgress((i * 100) / 40);

                    //格納
                    DisplayState.Instance.MotCountList[i] = num;
                }
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }

            //終了処理
            worker.ReportProgress(100);
            e.Result = "Lettura lista Movimento COMPLETA!";
        }


        //DisplayState.ScenIndexで指定される動作に関する現在値を読み出しDisplayStateに設定する。
        private void bgWorker_DoWork_ReadScen(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            // Reads the motion numbers of the scenario at ScenIndex into a new Scenario and stores
            // it in NowScen[ScenIndex].
            worker.ReportProgress(0);

            try
            {
                //動作番号格納
                byte scenNum = (byte)DisplayState.Instance.ScenIndex;

                //動作要素数の読み出し
                int num = target.ReadMotNum(scenNum);
                // A negative motion count means the read failed; NowScen is left untouched.
                if (num < 0)
                {
                    isFailInCommunication.Invoke();
                    return;
                }

                worker.ReportProgress(20);


                // Filled separately so that NowScen holds either the old scenario or a fully read
                // one.
                Scenario rScen = new Scenario();
                //	動作データ読みだし
                for (byte i = 0; i < num; i++)
                {
                    int motNum = target.ReadMot(scenNum, i);
                    // ReadMot returns the motion number at position i; -1 marks a failed read.
                    if (motNum == -1)
                    {
                        //通信fail
                        isFailInCommunication.Invoke();
                        return;
                    }
                    else
                    {
                        //	データ格納
                        rScen.AddData(motNum);

                        // Same 20-to-100 mapping as the read-motion job: with num=2 it reports 20,
                        // then 60, then 100 at the end.
                        worker.ReportProgress(20 + (i * 80) / num);
                    }
                }

                // Replaces the slot with a new Scenario only when every motion number was read.
                DisplayState.Instance.NowScen[scenNum] = rScen;
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }

            //終了処理
            worker.ReportProgress(100);
            e.Result = "Lettura Scenario COMPLETA!";
        }

        //DisplayState.ScenIndexで指定される動作に関して
        //DisplayState.NowScenの内容をワークに書き込む。
        private void bgWorker_DoWork_WriteScen(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            // Writes the motion numbers of NowScen[ScenIndex] to the robot, then the motion count.
            worker.ReportProgress(0);

            try
            {
                //書き込みデータの設定
                byte scenNum = (byte)DisplayState.Instance.ScenIndex;
                // The same byte-cast ScenIndex selects the slot, so indexes above 255 wrap.
                Scenario writeScen = DisplayState.Instance.NowScen[scenNum];

                //書込数を読み込み
                int size = writeScen.MotList.Count;

                int result = 0;
                //クリア状態への書込み
                if (size == 0)
                {
                    // An empty scenario is written only as a count of 0.
                    result = target.WriteMotNum(scenNum, 0);
                    if (result != 0)
                    {
                        //失敗処理
                        isFailInCommunication.Invoke();
                        return;
                    }

                    //正常終了処理
                    worker.ReportProgress(50);
                }
                else
                {
                    //要素数分繰り返す
                    for (byte i = 0; i < size; i++)
                    {
                        // Each stored motion number is cast to byte before it is sent.
                        result = target.WriteMot(scenNum, i, (byte)writeScen.MotList[i]);
                        if (result != 0)
                        {
                            //失敗処理
                            isFailInCommunication.Invoke();
                            return;
                        }

                        //進捗状況の報告
                        worker.ReportProgress((i * 80) / size);
                    }

                    // The count is written only after every WriteMot call returned 0, so a failed
                    // element leaves the robot's count unchanged.
                    result = target.WriteMotNum(scenNum, (byte)writeScen.MotList.Count);
                    if (result != 0)
                    {
                        //失敗処理
                        isFailInCommunication.Invoke();
                        return;
                    }

                    //正常終了処理
                    worker.ReportProgress(100);
                }
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }

            //終了処理
            worker.ReportProgress(100);
            e.Result = "Scrittura Scenario COMPLETA!";
        }

        //DisplayState.NowTrimに
        //Trim値を読み込み格納する。
        private void bgWorker_DoWork_ReadTrim(object sender, DoWorkEventArgs e)
        {
            // 通信開始待機時間
            System.Threading.Thread.Sleep(1000);


            //sender = BackgroundWorkerクラス
            var worker = (BackgroundWorker)sender;
            // Sends a default Position and then reads the trim values into DisplayState.NowTrim.
            worker.ReportProgress(0);

            try
            {
                // A default Position is sent before the trim is read; a non-zero result raises the
                // failure event and ends the job without the read.
                int result = target.SetPos(new Position());
                if (result != 0)
                {
                    // comunicazione fallita
                    isFailInCommunication.Invoke();
                    return;
                }

                worker.ReportProgress(10);

                Trim trim = target.ReadTrim();
                // NowTrim is replaced only by a non-null read; a null read raises the failure
                // event instead.
                if (trim == null)
                {
                    // comunicazione fallita
                    isFailInCommunication.Invoke();
                    return;
                }
                else//通信success
                {
                    worker.ReportProgress(50);
                    DisplayState.Instance.NowTrim = trim;

                }
            }
            catch//通信fail
            {
                // comunicazione fallita
                isFailInCommunication.Invoke();
                return;
            }
            worker.ReportProgress(100);
            e.Result = "Lettura Calibrazione - Trim COMPLETA!";
        }

        /// <summary>
        /// Runs on the UI thread because the worker was started from Load. Every value the jobs
        /// report lies from 0 to 100, which fits the bar's default range; a value outside it would
        /// throw.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Text = e.ProgressPercentage + "% COMPLETA";

            this.progressBar1.Value = e.ProgressPercentage;
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is null when a job ended through the failure event, and then the label is
            // cleared.
            this.label1.Text = e.Result != null ? e.Result.ToString() : string.Empty;
            // Must be cleared before Close below, or ProgressDialog_FormClosing would cancel the
            // close.
            this.bgAlive = false;
            // The result is painted before the UI thread waits the second before closing.
            Application.DoEvents();
            System.Threading.Thread.Sleep(1000);
            this.Close();
        }

        /// <summary>
        /// Cancels every close while a job is running, including one started by the user. The
        /// dialog stays open until RunWorkerCompleted clears bgAlive.
        /// </summary>
        private void ProgressDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.bgAlive)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// InitializeComponent never assigns components, so it stays null here and only
        /// base.Dispose does any work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the label, the progress bar and the worker, and wires Load, FormClosing,
        /// ProgressChanged and RunWorkerCompleted. DoWork is left unwired for
        /// SelectDoWorkEventHandler. WorkerReportsProgress must stay true, or every ReportProgress
        /// call would throw InvalidOperationException.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
            this.progressBar1 = new ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(17, 51);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(341, 25);
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(343, 32);
            this.label1.TabIndex = 1;
            this.label1.Text = "Attendere";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(376, 92);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.Text = "Dialogo di progressione";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressDialog_FormClosing);
            this.Load += new System.EventHandler(this.ProgressDialog_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each value selects one DoWork handler in SelectDoWorkEventHandler.
        /// </summary>
        public enum Command
        {
            CONNECT,
            GETPOS,
            READ_HOME,
            WRITE_HOME,
            /// <summary>
            /// Like WRITE_HOME but without sending NowPos to the robot first.
            /// </summary>
            WRITE_HOME_SYNC,
            READ_MOT,
            WRITE_MOT,
            /// <summary>
            /// Reads the counts of all 40 motion slots.
            /// </summary>
            READ_MOTCOUNT_LIST,
            READ_SCEN,
            WRITE_SCEN,
            READ_TRIM
        }
    }
}
