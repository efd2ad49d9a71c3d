/*
 * A five-step setup window driven by DisplayState.NowProsess: introduction, opening a serial port,
 * adjusting 24 trim values, adjusting and registering a home position, and a closing screen. Next
 * advances NowProsess, first asking SerialController to read the trim or home position the coming
 * step displays. The form never calls ShowProsess itself; the display changes only through the
 * NotifyProcessChange subscription. Edited channel values go to the robot through
 * SerialController's queues, and ShowProsess raises the filling flag while it loads the same
 * controls, so those loads are not sent.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace StartupRMC2
{
    /// <summary>
    /// セットアップの画面．DisplayState.NowProsess の手順 INTRO, CONNECT, TRIM, HOME, END を順に表示する．
    /// </summary>
    public class InfoForm : Form
    {
        private Label labelStep;
        private Label labelInfo;
        private Panel panelConnect;
        private ComboBox comboBoxPort;
        private Button buttonConnect;
        private Label labelFirmVer;
        private Panel panelChannels;
        /// <summary>
        /// The same 24 spinners serve both the TRIM and HOME steps; ShowProsess resets their range
        /// and values on each step change.
        /// </summary>
        private NumericUpDown[] channels = new NumericUpDown[24];
        private Button buttonRegister;
        private Button buttonNext;

        /// <summary>表示中の値をロボットに送らないためのフラグ</summary>
        private bool filling = false;

        /// <summary>
        /// Both arrays are indexed with (int)NowProsess, so they need the Prosess values 0 to 4 in
        /// the order INTRO, CONNECT, TRIM, HOME, END.
        /// </summary>
        private static readonly string[] stepNames = { "Introduzione", "Connessione", "Calibrazione (Trim)", "Home Position", "Fine" };
        private static readonly string[] stepInfos =
        {
            "Questa procedura collega il robot, ne regola la calibrazione (trim) e registra la sua Home Position. Premere Avanti per iniziare.",
            "Scegliere o scrivere la porta seriale del robot e premere Connetti.",
            "Regolare la calibrazione (trim) di ogni canale: ogni modifica viene inviata al robot.",
            "Regolare gli angoli della Home Position: il robot si muove a ogni modifica. Premere Registra per caricarla sul robot.",
            "Configurazione completata. Premere Chiudi per terminare."
        };

        /// <summary>
        /// panelConnect and panelChannels share the location (12, 90); ShowProsess makes at most
        /// one of them visible. In the channel grid, i % 6 picks the column and i / 6 the row, so
        /// CH7 gets its label at (92, 50) and its spinner at (92, 68).
        /// </summary>
        private void InitializeComponent()
        {
            this.labelStep = new Label();
            this.labelInfo = new Label();
            this.panelConnect = new Panel();
            this.comboBoxPort = new ComboBox();
            this.buttonConnect = new Button();
            this.labelFirmVer = new Label();
            this.panelChannels = new Panel();
            this.buttonRegister = new Button();
            this.buttonNext = new Button();
            this.SuspendLayout();
            // 
            // labelStep
            // 
            this.labelStep.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.labelStep.Location = new Point(12, 9);
            this.labelStep.Size = new Size(560, 24);
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new Point(12, 40);
            this.labelInfo.Size = new Size(560, 40);
            // 
            // panelConnect
            // 
            this.panelConnect.Controls.Add(this.comboBoxPort);
            this.panelConnect.Controls.Add(this.buttonConnect);
            this.panelConnect.Controls.Add(this.labelFirmVer);
            this.panelConnect.Location = new Point(12, 90);
            this.panelConnect.Size = new Size(560, 80);
            this.comboBoxPort.Location = new Point(0, 5);
            this.comboBoxPort.Size = new Size(200, 24);
            this.comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            this.buttonConnect.Location = new Point(210, 3);
            this.buttonConnect.Size = new Size(100, 28);
            this.buttonConnect.Text = "Connetti";
            this.buttonConnect.Click += new EventHandler(this.buttonConnect_Click);
            this.labelFirmVer.Location = new Point(0, 45);
            this.labelFirmVer.Size = new Size(400, 24);
            // 
            // panelChannels: 24 canali, 6 per riga
            // 
            this.panelChannels.Location = new Point(12, 90);
            this.panelChannels.Size = new Size(560, 200);
            for (int i = 0; i < 24; i++)
            {
                Label label = new Label();
                label.Text = "CH" + i;
                label.Location = new Point((i % 6) * 92, (i / 6) * 50);
                label.Size = new Size(80, 18);
                this.channels[i] = new NumericUpDown();
                this.channels[i].Location = new Point((i % 6) * 92, (i / 6) * 50 + 18);
                this.channels[i].Size = new Size(80, 24);
                this.channels[i].ValueChanged += new EventHandler(this.channel_ValueChanged);
                this.panelChannels.Controls.Add(label);
                this.panelChannels.Controls.Add(this.channels[i]);
            }
            // 
            // buttonRegister
            // 
            this.buttonRegister.Location = new Point(12, 300);
            this.buttonRegister.Size = new Size(120, 30);
            this.buttonRegister.Text = "Registra";
            this.buttonRegister.Click += new EventHandler(this.buttonRegister_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new Point(452, 300);
            this.buttonNext.Size = new Size(120, 30);
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            // 
            // InfoForm
            // 
            this.ClientSize = new Size(584, 342);
            this.Controls.Add(this.labelStep);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.panelConnect);
            this.Controls.Add(this.panelChannels);
            this.Controls.Add(this.buttonRegister);
            this.Controls.Add(this.buttonNext);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Text = "Startup RMC2 - Configurazione del Robot";
            this.Load += new EventHandler(this.InfoForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.InfoForm_FormClosed);
            this.ResumeLayout(false);
        }

        public InfoForm()
        {
            // These subscriptions are removed in InfoForm_FormClosed.
            InitializeComponent();
            DisplayState.Instance.NotifyProcessChange += ShowProsess;
            SerialController.Instance.NotifyCommunicationFail += CommunicationFail;
        }

        private void InfoForm_Load(object sender, EventArgs e)
        {
            DisplayState.Instance.NowProsess = DisplayState.Prosess.INTRO;
        }

        /// <summary>現在の手順を表示する</summary>
        private void ShowProsess()
        {
            DisplayState.Prosess step = DisplayState.Instance.NowProsess;
            labelStep.Text = stepNames[(int)step];
            labelInfo.Text = stepInfos[(int)step];
            panelConnect.Visible = step == DisplayState.Prosess.CONNECT;
            panelChannels.Visible = step == DisplayState.Prosess.TRIM || step == DisplayState.Prosess.HOME;
            buttonRegister.Visible = step == DisplayState.Prosess.HOME;
            // Next is disabled only at the CONNECT step while no connection exists.
            buttonNext.Enabled = step != DisplayState.Prosess.CONNECT || DisplayState.Instance.IsConnected;
            buttonNext.Text = step == DisplayState.Prosess.END ? "Chiudi" : "Avanti >";

            // Changing Minimum or Maximum can clamp Value, and setting Value raises ValueChanged.
            // The flag stops channel_ValueChanged from sending these loads to the robot.
            filling = true;
            for (int i = 0; i < 24; i++)
            {
                if (step == DisplayState.Prosess.TRIM)
                {
                    // トリムは送信時に20足されて1バイトになる
                    channels[i].Minimum = -20;
                    // With the offset of 20, the range -20..235 maps onto 0..255, so -20 is sent
                    // as 0 and 235 as 255.
                    channels[i].Maximum = 235;
                    // Assigning a value outside the range just set makes NumericUpDown throw, so
                    // NowTrim entries must lie within -20..235.
                    channels[i].Value = DisplayState.Instance.NowTrim.Pos[i];
                }
                else if (step == DisplayState.Prosess.HOME)
                {
                    channels[i].Minimum = 0;
                    // This range matches the (byte) cast in channel_ValueChanged, so no value
                    // wraps.
                    channels[i].Maximum = 255;
                    channels[i].Value = DisplayState.Instance.NowPos.Pos[i];
                }
            }
            filling = false;
        }

        /// <summary>失敗した通信のスレッドで表示する</summary>
        private void CommunicationFail()
        {
            MessageBox.Show("Comunicazione con il Robot fallita", "Errore");
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            // The combo box text is used, so a typed port name that is not in the list also works.
            DisplayState.Instance.ComName = comboBoxPort.Text;
            if (!SerialController.Instance.Open(DisplayState.Instance.ComName))
            {
                // Next is disabled here, so the CONNECT step cannot be left after a failed open.
                DisplayState.Instance.IsConnected = false;
                buttonNext.Enabled = false;
                MessageBox.Show("Impossibile aprire la porta " + DisplayState.Instance.ComName, "Errore");
                return;
            }
            SerialController.Instance.Connect();
            // After Connect returns, the version label and Next are both taken from DisplayState;
            // Next stays disabled if Connect left IsConnected false.
            labelFirmVer.Text = "Versione Firmware: " + DisplayState.Instance.FirmVerStr;
            buttonNext.Enabled = DisplayState.Instance.IsConnected;
        }

        /// <summary>変更された値をロボットに送る</summary>
        private void channel_ValueChanged(object sender, EventArgs e)
        {
            if (filling)
            {
                return;
            }
            // Every step other than TRIM is handled as a position, but only TRIM and HOME show the
            // spinners.
            if (DisplayState.Instance.NowProsess == DisplayState.Prosess.TRIM)
            {
                // Each single change rebuilds and queues the full set of 24 values.
                Trim trim = new Trim();
                for (int i = 0; i < 24; i++)
                {
                    trim.Pos[i] = (int)channels[i].Value;
                }
                DisplayState.Instance.NowTrim = trim;
                SerialController.Instance.SetTrimQueue(trim);
            }
            else
            {
                byte[] pos = new byte[24];
                for (int i = 0; i < 24; i++)
                {
                    pos[i] = (byte)channels[i].Value;
                }
                // The pose is stored with speed 0 and also kept in NowPos, which
                // buttonRegister_Click then registers.
                DisplayState.Instance.NowPos = new Position(0, pos);
                SerialController.Instance.SetPosQueue(DisplayState.Instance.NowPos);
            }
        }

        private void buttonRegister_Click(object sender, EventArgs e)
        {
            // The false variant writes NowPos as the robot's home and current pose and shows an
            // Attenzione box, as HomeIsReadWrittenAndSent checks.
            SerialController.Instance.WriteHomePos(false);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            switch (DisplayState.Instance.NowProsess)
            {
                case DisplayState.Prosess.INTRO:
                    DisplayState.Instance.NowProsess = DisplayState.Prosess.CONNECT;
                    break;
                case DisplayState.Prosess.CONNECT:
                    // The read comes before the step changes, so the TRIM redraw fills the
                    // spinners from the NowTrim it sets. The trim test also shows the robot being
                    // moved to the neutral pose here.
                    SerialController.Instance.ReadTrim();
                    DisplayState.Instance.NowProsess = DisplayState.Prosess.TRIM;
                    break;
                case DisplayState.Prosess.TRIM:
                    // As with the trim read, NowPos is read first so the HOME redraw shows the
                    // robot's stored home.
                    SerialController.Instance.ReadHomePos();
                    DisplayState.Instance.NowProsess = DisplayState.Prosess.HOME;
                    break;
                case DisplayState.Prosess.HOME:
                    DisplayState.Instance.NowProsess = DisplayState.Prosess.END;
                    break;
                case DisplayState.Prosess.END:
                    Close();
                    break;
            }
        }

        private void InfoForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The port is closed whichever step the form is closed from.
            SerialController.Instance.Close();
            DisplayState.Instance.NotifyProcessChange -= ShowProsess;
            SerialController.Instance.NotifyCommunicationFail -= CommunicationFail;
        }
    }
}
