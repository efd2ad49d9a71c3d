/*
 * Runs one device operation on a BackgroundWorker while a small dialog shows its progress, then
 * closes itself. The caller builds the dialog with a Command and the RK01SC device object. On
 * Load, the command picks one DoWork handler and the worker starts. Each handler waits a second
 * and talks to the device: it either stores what it read in the shared DisplayState singleton or
 * sends data taken from it. Progress and the final message reach the UI thread through the
 * worker's events, and the bgAlive flag keeps the form open until the worker has finished.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace RMC2
{
    public partial class ProgressDialog : Form
    {
        /// <summary>
        /// Chooses which DoWork handler SelectDoWorkEventHandler attaches; each member maps to
        /// exactly one handler and one label text.
        /// </summary>
        public enum Command
        {
            CONNECT,
            GETPOS,
            READ_HOME,
            WRITE_HOME,
            WRITE_HOME_SYNC,
            READ_MOT,
            WRITE_MOT,
            READ_MOTCOUNT_LIST,
            READ_SCEN,
            WRITE_SCEN,
            READ_TRIM
        }



        //Eventハンドラ
        private IrregularEndEventHandler isFailInCommunication;
        /// <summary>
        /// Subscribers go into the private delegate. Every DoWork handler except the Connect one
        /// calls it directly on a failed read, a nonzero write result or an exception. Because
        /// DoWork runs on the worker thread, subscribers are invoked there, not on the UI thread.
        /// </summary>
        public event IrregularEndEventHandler NotifyCommunicationFail
        {
            add { isFailInCommunication += value; }
            remove { isFailInCommunication -= value; }
        }

        //Backgroundworker動いてるかのフラグ
        private bool bgAlive;      

        //命令
        Command nowCommand;
        /// <summary>
        /// The device that every handler reads from or writes to; it is set once, in the
        /// constructor.
        /// </summary>
        RK01SC target;


        /// <summary>
        /// Only stores the command and the device; nothing is sent until the form's Load event
        /// starts the worker, so the operation runs only once the dialog is shown.
        /// </summary>
        public ProgressDialog(Command com, RK01SC rk01sc)
        {
            InitializeComponent();

            //命令の格納
            nowCommand = com;
            target = rk01sc;
        }

        /// <summary>
        /// Attaches exactly one DoWork handler and sets the matching label text; every Command
        /// member has a case. It must run before RunWorkerAsync, because the worker raises DoWork
        /// only to handlers already attached.
        /// </summary>
        private void SelectDoWorkEventHandler()
        {
            switch (nowCommand)
            {
                case Command.CONNECT:
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_Connect);
                    label1.Text = "In connessione...";
                    break;

                case Command.GETPOS:
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_GetPos);
                    label1.Text = "Prelevamento Posizione";
                    break;

                case Command.READ_HOME:
                    label1.Text = "Lettura Home Position";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_ReadHome);
                    break;

                case Command.WRITE_HOME:
                    // WRITE_HOME and WRITE_HOME_SYNC show the same text; their handlers differ
                    // only in whether SetPos is sent before SetHomePos.
                    label1.Text = "La corrente posizione è registrata come home position.";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_WriteHome);
                    break;

                case Command.WRITE_HOME_SYNC:
                    label1.Text = "La corrente posizione è registrata come home position.";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_WriteHomeSync);
                    break;

                case Command.READ_MOT:
                    label1.Text = "Lettura dati Mvovimento";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_ReadMot);
                    break;

                case Command.WRITE_MOT:
                    label1.Text = "Scrittura dati Movimento";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_WriteMot);
                    break;

                case Command.READ_MOTCOUNT_LIST:
                    label1.Text = "Lettura Lista dati Motion";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_ReadMotCountList);
                    break;

                case Command.READ_SCEN:
                    label1.Text = "Lettura dati Scenario";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_ReadScen);
                    break;

                case Command.WRITE_SCEN:
                    label1.Text = "Scrittura dati Scenario";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_WriteScen);
                    break;

                case Command.READ_TRIM:
                    label1.Text = "Lettura dati Calibrazione (Trim)";
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork_ReadTrim);
                    break;               

            }
        }

        /// <summary>
        /// The flag is raised before RunWorkerAsync, so FormClosing is already blocking closes by
        /// the time the first progress event can arrive.
        /// </summary>
        private void ProgressDialog_Load(object sender, EventArgs e)
        {
            //バックグラウンドの設定
            SelectDoWorkEventHandler();

            bgAlive = true;
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Splits a dotted version string and accepts only major 1, minor 1 and patch 0 to 9. For
        /// example, "1.1.5" becomes [1,1,5] and passes, while "1.2.0" and "1.1.10" fail. A
        /// non-numeric part makes int.Parse throw, and fewer than three parts makes the indexing
        /// throw; in Connect both land in its catch and report a failed connection.
        /// </summary>
        private bool CheckFirmVer(string firmVerStr)
        {
            string[] tmp = firmVerStr.Split('.');
            int[] ver = new int[tmp.Length];
            for (int i = 0; i < tmp.Length; i++)
            {
                ver[i] = int.Parse(tmp[i]);
            }
            
            //Version確認
            if (ver[0] == 1 && ver[1] == 1 && 0 <= ver[2] && ver[2] <= 9)
                return true;
            else
                return false;
        }

        //Backgroundプロセスの動作
        private void bgWorker_DoWork_Connect(object sender, DoWorkEventArgs e)
        {
            // Every handler starts with this one-second pause. Connect then runs four steps: read
            // the firmware version, check it, read the home position and read the current
            // position, reporting 30, 60, 90 and then 100 percent. Each failure sets IsConnected
            // false and leaves its own text in Result, so RunWorkerCompleted shows the cause. This
            // handler never raises NotifyCommunicationFail.
            System.Threading.Thread.Sleep(1000);
            // The local variable shadows the field of the same name; both refer to the worker that
            // raised DoWork.
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            try
            {
                //接続確認
                String firmVerStr = target.GetFirmwareVersion();
                if (firmVerStr == null)
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Connessione Fallita";
                    return;
                }

                // The version string is saved before it is checked, so DisplayState holds it even
                // when the check rejects it.
                DisplayState.Instance.FirmVerStr = firmVerStr;
                bgWorker.ReportProgress(30);

                //Versionチェック
                if (!CheckFirmVer(firmVerStr))
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Versione Firmware non valida";
                    // The message box is shown from the worker thread, in addition to the text
                    // placed in Result.
                    MessageBox.Show("Versione Firmware Invalida", "Errore");
                    return;
                }

                //チェックOKならその1、Homeの読みと設定
                Position tmp_pos = target.ReadHomePos();
                // Only the null test is used here; a null home read stops the connection with its
                // own message.
                if (tmp_pos == null)
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Connessione Fallita(Impossibile prendere la Home Position)";
                    return;
                }

                bgWorker.ReportProgress(60);

                //その2、現在位置を取り出す
                Position nowPos = target.GetPos();
                if (nowPos == null)
                {
                    DisplayState.Instance.IsConnected = false;
                    e.Result = "Connessione Fallita(Impossibile prendere ora la Home Position)";
                    return;
                }

                DisplayState.Instance.NowPos = nowPos;
                bgWorker.ReportProgress(90);
           }

            catch
            {
                // Any exception from the device calls or from CheckFirmVer ends here with the
                // generic failure text.
                DisplayState.Instance.IsConnected = false;
                e.Result = "Connessione Fallita";
                return;
            }

           bgWorker.ReportProgress(100);
           e.Result = "Connessione OK!";

           // The connected state is set last, so it becomes true only on the path where every step
           // returned data.
           DisplayState.Instance.IsConnected = true;
        }

        private void bgWorker_DoWork_GetPos(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                Position nowPos = target.GetPos();
                if (nowPos == null)
                {
                    // On this path Result stays null, so RunWorkerCompleted keeps the label's
                    // starting text; the dialog still closes after the usual second.
                    isFailInCommunication();
                    return;
                }
                bgWorker.ReportProgress(50);
                // NowPos is replaced only after the read returned a position.
                DisplayState.Instance.NowPos = nowPos;
            }
            catch
            {
                isFailInCommunication();
                return;
            }
            bgWorker.ReportProgress(100);
            e.Result = "Prelvamento attuale posizioni COMPLETO!";
        }

        private void bgWorker_DoWork_ReadHome(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                // The home position is stored in NowPos, the same slot that GetPos fills, so
                // anything that displays NowPos then shows the home values.
                Position nowPos = target.ReadHomePos();
                if (nowPos == null)
                {
                    isFailInCommunication();
                    return;
                }
                bgWorker.ReportProgress(50);
                DisplayState.Instance.NowPos = nowPos;
            }
            catch
            {
                isFailInCommunication();
                return;
            }
            bgWorker.ReportProgress(100);
            e.Result = "Lettura Home Position COMPLETO!";
        }

        private void bgWorker_DoWork_WriteHome(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                //先に現在位置をテンポラリのHomeに入れる
                int error = target.SetPos(DisplayState.Instance.NowPos);
                // Any nonzero return code counts as failure and stops the handler before
                // SetHomePos is sent.
                if (error != 0) 
                {
                    isFailInCommunication();
                    return;
                }
                bgWorker.ReportProgress(20);
                error = target.SetHomePos();
                if (error != 0)
                {
                    isFailInCommunication();
                    return;
                }
                bgWorker.ReportProgress(60);

                // The local copy in target.Home is updated from NowPos only after both device
                // commands returned 0; the loop needs NowPos.Pos and Home to hold at least 24
                // entries each.
                for (int i = 0; i < 24; i++)
                {
                    target.Home[i] = DisplayState.Instance.NowPos.Pos[i];
                }
            }
            catch
            {
                isFailInCommunication();
                return;
            }
            bgWorker.ReportProgress(100);
            e.Result = "Scrittura Home Position COMPLETA!";
        }

        private void bgWorker_DoWork_WriteHomeSync(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                // Unlike WriteHome, no SetPos is sent first; SetHomePos is issued directly and
                // Home is then filled from NowPos in the same way.
                int error = target.SetHomePos();
                if (error != 0)
                {
                    isFailInCommunication();
                    return;
                }
                bgWorker.ReportProgress(50);
                for (int i = 0; i < 24; i++)
                {
                    target.Home[i] = DisplayState.Instance.NowPos.Pos[i];
                }
            }
            catch
            {
                isFailInCommunication();
                return;
            }
            bgWorker.ReportProgress(100);
            e.Result = "Scrittura Home Position COMPLETA!";
        }

        private void bgWorker_DoWork_ReadMot(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                //指定したモーションを読む
                byte index = (byte)DisplayState.Instance.MotIndex;
                // The returned count bounds the ReadPos loop below; a negative value is treated as
                // failure.
                int num = target.ReadPosNum(index);
                if (num < 0) { isFailInCommunication(); return; }
                bgWorker.ReportProgress(20);

                Motion tmp = new Motion();
                for (byte readIndex = 0; readIndex < num; readIndex++)
                {
                    AbstractPosition data = target.ReadPos(index, readIndex);
                    if (data == null) { isFailInCommunication(); return; }
                    tmp.AddData(data);
                    // Integer progress runs from 20 up to just below 100. With num = 4 the loop
                    // reports 20, 40, 60 and 80, then 100 after the loop. With num = 0 the loop is
                    // skipped and an empty Motion replaces the slot.
                    bgWorker.ReportProgress(20 + 80 * readIndex / num);
                }

                // The slot is replaced only after the loop. A failed read or an exception before
                // this line leaves the previous Motion in NowMot untouched.
                DisplayState.Instance.NowMot[index] = tmp;
            }
            catch
            {
                isFailInCommunication();
                return;
            }
            bgWorker.ReportProgress(100);
            e.Result = "Lettura Movimenti COMPLETO!";
        }

        private void bgWorker_DoWork_WriteMot(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                // The motion slot to send is chosen by the shared MotIndex, cast to byte for the
                // device calls.
                byte index = (byte)DisplayState.Instance.MotIndex;
                Motion tmpMot = DisplayState.Instance.NowMot[index];

                int num = tmpMot.PosList.Count;
                int error = 0;
                //そもそも何もない状況ならともかく
                if (num == 0)
                {
                    // An empty motion sends only a count of zero, with no positions.
                    error = target.WritePosNum(index, 0);
                    if (error != 0) { isFailInCommunication(); return; }
                    bgWorker.ReportProgress(50);
                    
                }
                //ある場合
                else
                {
                    for (byte writeIndex = 0; writeIndex < num; writeIndex++)
                    {
                        //もしゲインのポジションなら書き方を変える
                        if (tmpMot.PosList[writeIndex] is GainPosition)
                        {
                            // The GainPosition test comes first and selects the WritePos overload.
                            // An entry that is neither type throws on the Position cast and lands
                            // in the catch.
                            error = target.WritePos(index, writeIndex, (GainPosition)tmpMot.PosList[writeIndex]);
                        }
                        else
                        {
                            error = target.WritePos(index, writeIndex, (Position)tmpMot.PosList[writeIndex]);
                        }
                        if (error != 0) { isFailInCommunication(); return; }
                        // Loop progress stays below 80. With num = 4 it reports 0, 20, 40 and 60,
                        // and the count write then reports 100.
                        bgWorker.ReportProgress(writeIndex * 80 / num);
                    }

                    // The count is written after all positions, so a failure inside the loop
                    // returns before the device receives the new count; the count is cast to byte.
                    error = target.WritePosNum(index, (byte)tmpMot.PosList.Count);
                    if (error != 0) { isFailInCommunication(); return; }
                    bgWorker.ReportProgress(100);
                }
            }
            catch
            {
                isFailInCommunication();
                return;
            }
            bgWorker.ReportProgress(100);
            e.Result = "Scrittura Movimenti COMPLETA!";
        }

        private void bgWorker_DoWork_ReadMotCountList(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                int tmp = 0;

                // Reads the position count of 40 motions, indexes 0 to 39. Progress runs 0 to 97
                // (39 * 100 / 40 = 97 with integer division), then 100 after the loop.
                for (byte readIndex = 0; readIndex < 40; readIndex++)
                {
                    tmp = target.ReadPosNum(readIndex);
                    if (tmp < 0) { isFailInCommunication(); return; }
                    bgWorker.ReportProgress(readIndex * 100 / 40);
                    // Entries are written one per iteration, so a failure at index 10 leaves
                    // entries 0 to 9 already updated, unlike the all-or-nothing slot replacement
                    // in ReadMot.
                    DisplayState.Instance.MotCountList[readIndex] = tmp;
                }
            }
            catch
            {
                isFailInCommunication();
                return;
            }

            bgWorker.ReportProgress(100);
            e.Result = "Lettura Lista Movimenti COMPLETA!";
        }

        private void bgWorker_DoWork_ReadScen(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                byte index = (byte)DisplayState.Instance.ScenIndex;
                // The motion count of the scenario at ScenIndex bounds the ReadMot loop; a
                // negative value is treated as failure.
                int num = target.ReadMotNum(index);
                if (num < 0) { isFailInCommunication(); return; }
                bgWorker.ReportProgress(20);

                Scenario tmp = new Scenario();
                for (byte readIndex = 0; readIndex < num; readIndex++)
                {
                    int data = target.ReadMot(index, readIndex);
                    // Only -1 counts as failure here; any other value is added as read.
                    if (data == -1) { isFailInCommunication(); return; }
                    tmp.AddData(data);
                    // This uses the same progress formula as the motion read: with num = 5 it
                    // reports 20, 36, 52, 68 and 84, then 100.
                    bgWorker.ReportProgress(20 + 80 * readIndex / num);
                }
                // As with motions, the slot is replaced only when every read in the loop passed.
                DisplayState.Instance.NowScen[index] = tmp;
            }
            catch
            {
                isFailInCommunication();
                return;
            }

            bgWorker.ReportProgress(100);
            e.Result = "Lettura Scenario COMPLETA!";
        }

        private void bgWorker_DoWork_WriteScen(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                byte index = (byte)DisplayState.Instance.ScenIndex;
                // The scenario is sent in the same order as a motion: entries first, count last.
                Scenario tmpScen = DisplayState.Instance.NowScen[index];

                int num = tmpScen.MotList.Count;
                int error = 0;

                //そもそも何もない状況ならともかく
                if (num == 0)
                {
                    // An empty scenario sends only a count of zero.
                    error = target.WriteMotNum(index, 0);
                    if (error != 0) { isFailInCommunication(); return; }
                    bgWorker.ReportProgress(50);
                }
                else
                {
                    //ある場合
                    for (byte writeIndex = 0; writeIndex < num; writeIndex++)
                    {
                        // Each motion number in the list is cast to byte before it is sent.
                        error = target.WriteMot(index, writeIndex, (byte)tmpScen.MotList[writeIndex]);
                        if (error != 0) { isFailInCommunication(); return; }
                        bgWorker.ReportProgress(writeIndex * 80 / num);
                    }

                    // Written only after every entry returned 0, so a failed entry write leaves
                    // the device's count untouched.
                    error = target.WriteMotNum(index, (byte)tmpScen.MotList.Count);
                    if (error != 0) { isFailInCommunication(); return; }
                    bgWorker.ReportProgress(100);
                }

            }
            catch
            {
                isFailInCommunication();
                return;
            }

            bgWorker.ReportProgress(100);
            e.Result = "Scrittura Scenario COMPLETA!";
        }

        private void bgWorker_DoWork_ReadTrim(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress(0);
            try
            {
                //トリム(=CalibrationData)モードに入るPositionオブジェクトのダミーを送る
                int error = target.SetPos(new Position());
                if (error != 0) { isFailInCommunication(); return; }
                bgWorker.ReportProgress(10);

                // ReadTrim is issued only after SetPos returned 0, and NowTrim is replaced only
                // with a non-null result.
                Trim tmpTrim = target.ReadTrim();
                if (tmpTrim == null) { isFailInCommunication(); return; }
                else 
                {
                    bgWorker.ReportProgress(50);
                    DisplayState.Instance.NowTrim = tmpTrim;
                }
            }

            catch
            {
                isFailInCommunication();
                return;
            }

            bgWorker.ReportProgress(100);
            e.Result = "Lettura Calibrazione COMPLETA!";
        }

        /// <summary>
        /// Raised on the UI thread, because RunWorkerAsync was called there in Load, so the title
        /// and bar can be set directly. The handlers report values from 0 to 100, which is the
        /// ProgressBar's default range.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Text = e.ProgressPercentage + "% COMPLETATA";
            progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns. The label changes only when DoWork ended
        /// without an unhandled exception and set a Result. The failure paths that only raise
        /// NotifyCommunicationFail leave Result null, so the starting text stays.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && e.Result != null)
                label1.Text = e.Result.ToString();
            // Cleared before Close so that FormClosing lets this close through.
            bgAlive = false;
            // The result is painted before the UI thread waits the second before closing.
            Application.DoEvents();
            Thread.Sleep(1000);
            this.Close();
        }

        //Backgroundがまだ動いてるなら閉じられない
        private void ProgressDialog_FormClosing(object sender,FormClosingEventArgs e)
        {
            // Cancels every close attempt, including the title-bar close button, while the worker
            // runs; only the close in RunWorkerCompleted, after the flag is cleared, ends the
            // dialog.
            if (bgAlive)
                e.Cancel = true;
        }
    }
}
