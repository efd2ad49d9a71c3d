/*
 * Starts the robot-control application and keeps its display state recoverable after a crash. It
 * reads the settings and, if the last run did not set NormalEnd back to true, restores the display
 * state from the backup file. It then opens and connects the serial port and runs the scenario
 * form, while a one-second timer rewrites the backup. Only a return from Application.Run reaches
 * the final write of NormalEnd = true, so a run that is killed makes the next start restore the
 * backup.
 */
using System;
using System.Windows.Forms;

namespace RMC2
{
	static class Program
	{
		/// <summary>設定ファイル</summary>
		private const string SettingFile = "Setting.xml";
		/// <summary>バックアップファイル</summary>
		private const string BackupFile = "Backup.xml";
		/// <summary>バックアップ内のモーションが持つポジションの型</summary>
		private static readonly Type[] backupTypes = { typeof(Position), typeof(GainPosition) };

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			Setting setting;
			// A nonzero result from Read counts as failure, and a fresh Setting replaces whatever
			// was read.
			if (SettingManager.Read(out setting, new Type[0], SettingFile) != 0)
			{
				setting = new Setting();
			}
			// The last session ended without writing NormalEnd back to true: its backup is restored.
			if (!setting.NormalEnd)
			{
				MessageBox.Show("L'ultima sessione non è terminata correttamente. Vengono ripristinati i dati di backup.", "Attenzione");
				RestoreBackup();
			}
			// This is written to disk before the form runs, so an abnormal exit leaves false in
			// the file for the next start to find.
			setting.NormalEnd = false;
			SettingManager.Write(setting, new Type[0], SettingFile);
			DisplayState.Instance.ComName = setting.ComName;

			ScenarioForm form = new ScenarioForm();
			string title = form.Text;
			// The title is captured once, so repeated connection changes replace the version
			// suffix instead of appending one after another.
			StateChangedEventHandler showFirmVer = delegate
			{
				OnForm(form, delegate { form.Text = title + " " + DisplayState.Instance.FirmVerStr; });
			};
			// Shown on the worker thread that failed, which waits for the user as the firmware check does.
			IrregularEndEventHandler tellFail = delegate
			{
				MessageBox.Show("Comunicazione con il robot fallita", "Errore");
			};
			DisplayState.Instance.NotifyConnectionChange += showFirmVer;
			SerialController.Instance.NotifyCommunicationFail += tellFail;
			// This is called once directly so the title is set before any connection event. The
			// handle does not exist yet, so OnForm runs it synchronously.
			showFirmVer();

			// If the port cannot be opened, Connect is skipped, but the form still runs without a
			// connection.
			if (SerialController.Instance.Open(DisplayState.Instance.ComName))
			{
				SerialController.Instance.Connect();
			}
			else
			{
				MessageBox.Show("Impossibile aprire la porta " + DisplayState.Instance.ComName, "Errore");
			}

			// This is the Windows Forms timer, so Tick and SaveBackup run on the UI thread inside
			// Application.Run and read DisplayState there.
			Timer backupTimer = new Timer();
			backupTimer.Interval = 1000;
			backupTimer.Tick += delegate { SaveBackup(); };
			backupTimer.Start();

			Application.Run(form);

			backupTimer.Stop();
			SerialController.Instance.Close();
			DisplayState.Instance.NotifyConnectionChange -= showFirmVer;
			SerialController.Instance.NotifyCommunicationFail -= tellFail;
			setting.NormalEnd = true;
			SettingManager.Write(setting, new Type[0], SettingFile);
		}

		/// <summary>表示状態をバックアップファイルに書き込む</summary>
		private static void SaveBackup()
		{
			Backup backup = new Backup();
			backup.SetData(DisplayState.Instance);
			SettingManager.Write(backup, backupTypes, BackupFile);
		}

		/// <summary>バックアップファイルの内容を表示状態に戻す</summary>
		private static void RestoreBackup()
		{
			Backup backup;
			// If the backup cannot be read, the display state is left exactly as it was.
			if (SettingManager.Read(out backup, backupTypes, BackupFile) != 0)
			{
				return;
			}
			DisplayState ds = DisplayState.Instance;
			ds.IsMotFormShowed = backup.IsMotFormShowed;
			ds.IsScenFromShowed = backup.IsScenFromShowed;
			ds.NowPos = backup.NowPos;
			ds.NowGain = backup.NowGain;
			ds.MotIndex = backup.MotIndex;
			ds.NowMot = backup.NowMot;
			ds.MotPlayable = backup.MotPlayable;
			ds.ScenIndex = backup.ScenIndex;
			ds.NowScen = backup.NowScen;
		}

		/// <summary>ワーカースレッドからの通知をフォームのスレッドで実行する</summary>
		private static void OnForm(Form form, MethodInvoker action)
		{
			// BeginInvoke needs a window handle. Before the handle exists, the action runs on the
			// caller's thread. After that, it is queued to the form's thread and the caller does
			// not wait.
			if (form.IsHandleCreated)
			{
				form.BeginInvoke(action);
			}
			else
			{
				action();
			}
		}
	}
}
