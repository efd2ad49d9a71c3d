/*
 * Saves an object to an XML file and loads it back with XmlSerializer, passing the extra types
 * array so the serializer can handle those types inside T. Both methods report success with 0 and
 * failure with -1 instead of throwing. Write shows the exception text in a message box on failure,
 * while Read stays silent and sets its out value to default(T).
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace RMC2
{
    /// <summary>設定を管理するスタティッククラス<para>T引数にはシリアライズ可能で</para><para>パラメータなしのコンストラクタを持っているクラスを指定</para></summary>
    public class SettingManager
    {
        /// <summary>インスタンスを作らせないプライベートコンストラクタ</summary>
        private SettingManager() { }


        /// <summary>ファイルに書き込みを行う<para>ファイルが既にある場合上書きする</para></summary>
        /// <typeparam name="T">書き込み用の型</typeparam>
        /// <param name="ini_set">T型のオブジェクト</param>
        /// <param name="type">T型のオブジェクト内にある型のリスト</param>
        /// <param name="fileName">書き込む先</param>
        /// <returns>成功0、失敗-1</returns>
        public static int Write<T>(T ini_set, Type[] type, string fileName)
        {
            try
            {
                XmlSerializer xser = new XmlSerializer(typeof(T), type);
                // FileMode.Create makes a new file or truncates an existing one before writing.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    xser.Serialize(fs, ini_set);
                }
                return 0;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());

                // 終わり
                return -1;
            }
        }

        /// <summary>ファイルの読み込みを行う<para>失敗時はout引数の中身がnullになる</para></summary>
        /// <typeparam name="T">読み込み時の型</typeparam>
        /// <param name="ini_set">読み込んだデータを入れる変数</param>
        /// <param name="type">T型のオブジェクト内にある型のリスト</param>
        /// <param name="file_name">読み込み先</param>
        /// <returns>成功0、失敗-1</returns>
        public static int Read<T>(out T ini_set, Type[] type, string file_name)
        {
            try
            {
                XmlSerializer xser = new XmlSerializer(typeof(T), type);
                // FileMode.Open throws when the file does not exist, and the catch turns that into
                // a -1 return.
                using (FileStream fs = new FileStream(file_name, FileMode.Open))
                {
                    ini_set = (T)xser.Deserialize(fs);
                }
                return 0;
            }
            catch (Exception)
            {
                // The out parameter must be assigned on every path; for a reference type such as
                // Setting this leaves null.
                ini_set = default(T);
                return -1;
            }
        }//public static int Read<T>
    }//class SettingManager
}//namespace RMC2
