/*
 * Starts Windows Forms with visual styles and runs InfoForm as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace StartupRMC2
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new InfoForm());
		}
	}
}
