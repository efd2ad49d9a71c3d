/*
 * Holds the serial port name and whether the last run ended normally, with defaults of COM0 and
 * true, exposed as public read/write properties so XmlSerializer can save and load it through
 * SettingManager.
 */
namespace RMC2
{
    /// <summary>設定ファイルのシリアライズクラス</summary>
    public class Setting
    {
        /// <summary>ポート名<para>例COM1</para></summary>
        private string comName = "COM0";
        /// <summary>
        /// 終了方法<para>通常終了ならtrue</para><para>強制終了で次回起動時強制終了警告を出したいならfalse</para>
        /// </summary>
        private bool normalEnd = true;


        /// <summary>ポート名<para>例COM1</para></summary>
        public string ComName
        {
            get { return comName; }
            set { comName = value; }
        }

        /// <summary>
        /// 終了方法<para>通常終了ならtrue</para><para>強制終了で次回起動時強制終了警告を出したいならfalse</para>
        /// </summary>
        public bool NormalEnd
        {
            get { return normalEnd; }
            set { normalEnd = value; }
        }
    }
}
