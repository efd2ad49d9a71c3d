using System;
using System.IO.Ports;
using System.Threading;

namespace RMC2
{
    /// <summary>
    ///　RapiMove 04のドライバ
    /// </summary>
    public class RK01SC
    {
        //FLASHの書き込み関数が多く出るため，#定義を多く使わないようにした．

        //送信バイト数
        private const int TX_BUF_COUNT = 29;

        //受信バイト数
        private const int RX_BUF_COUNT = 27;
		
        //常に受信する
        private const byte ACK1 = 0x06;
        /// <summary>
        /// Defined but never compared; only ACK1 counts as success.
        /// </summary>
        private const byte ACK2 = 0x07;

        //ゲイン値を書き込む際のオフセット値
        private const int GAIN_OFFSET = 6;
        
        //トリム値を書き込む際のオフセット値
        private const int TRIM_OFFSET = 20;

        private volatile string firmVerStr;
        /// <value>
        /// ファームウェアのバージョン(文字列)
        /// 「GetFirmwareVersion」関数で初期化できます．
        /// </value>
        public string FirmVerStr
        {
            get { return firmVerStr; }
            set { firmVerStr = value; }
        }

        private volatile int wait;
        /// <value>
        /// ロボットとの通信時間．基本的にデフォルト値でOK．
        /// 内部でスレッドを作っていないため，ブロックされる．
        /// デフォルト値は30[ms]
        /// </value>
        public int Wait
        {
            get { return wait; }
            set
            {
                // Zero or negative values are clamped to 1 ms, so the poll loop in TryToRead
                // always sleeps between checks.
                if (value <= 0) wait = 1;
                else wait = value;
            }
        }

        /// <summary>
        /// Holds 24 joint angles, one byte each, matching the 24-byte pose in the drive and read
        /// frames.
        /// </summary>
        private volatile byte[] home = new byte[24];
        
        /// <value>
        /// ホームポジションの角度
        /// </value>
        public byte[] Home
        {
            get { return home; }
            set { home = value; }
        }

        /// <value>
        /// ホーム位置を読込済みかどうかの判定
        /// </value>
        private volatile bool fReadHome = false;
        
        private volatile int waitRetry;

        /// <value>
        /// ロボットからデータが返ってきていないか調べる再トライ回数
        /// </value>
        public int WaitRetry
        {
            get { return waitRetry; }
            set { waitRetry = value; }
        }

        /// <value>
        /// 待ち時間をオーバーしたかどうか
        /// </value>
        private volatile bool fTimeOut = false;

        /// <summary>
        /// readByte and sendByte are per-command state shared by TryToRead and the checksum
        /// routines, so each command must set them before it calls those.
        /// </summary>
        private volatile int readByte;
        private volatile int sendByte;

        private  volatile byte[] txb = new byte[TX_BUF_COUNT];
        private  volatile byte[] rxb = new byte[RX_BUF_COUNT];

        public string PortName
        {
            get { return serialport.PortName; }
            set { serialport.PortName = value; }
        }

        private SerialPort serialport = new SerialPort();

        public bool IsOpen{get{return serialport.IsOpen;} }


        //コンストラクタ：シリアルポートの設定
        public RK01SC()
        {
            // The robot is expected at 115200 8N1; changing these breaks every exchange.
            serialport.BaudRate = 115200;//デフォルト値(重要)
            serialport.DataBits = 8;     
            serialport.StopBits = StopBits.One;
            serialport.Parity = Parity.None;

            wait = 30;
            waitRetry = 100;
            fReadHome = false;
            fTimeOut = false;
        }

        //受信待ち処理
        private void TryToRead()
        {
            // Waits up to waitRetry * wait ms for a full reply, 100 * 30 ms = 3 s by default, and
            // reads only once all readByte bytes are present.
            for (int i=0; i<waitRetry; i++)
            {
                if (serialport.BytesToRead >= readByte)
                {
                    serialport.Read(rxb, 0, readByte);
                    // Short pause after a good read before the next command can be written.
                    Thread.Sleep(10);
                    return;
                }
                else
                {
                    Thread.Sleep(wait);				//時間見計らって
                }
            }
            // The timeout flag is left set for the caller to check and reset; a caller that does
            // not reset it makes every later command report a timeout.
            fTimeOut = true;						//タイムアウト
        }

        //受信データのチェックサム確認
        private bool rxbCheckSum()
        {
            //check sum
            byte sum = 0x00;
            // Sums the bytes between the header and the checksum byte, then keeps 7 bits. For
            // reply bytes 06 01 02 03 sum: 1+2+3 = 6, so the last byte must be 0x06.
            for (int i=1; i<readByte-1; i++)
            {
                sum += rxb[i];
            }
            sum &= 0x7F;
            if (sum == rxb[readByte-1])
            {
                return true;
            }
            else
            {
                return false;
            }
        
        }
        //送信データのチェックサム計算
        private  byte getTxbCheckSum()
        {
            //check sum
            byte sum = 0x00;
            // Same rule for outgoing frames: byte 0 and the checksum slot are excluded, so
            // txb[sendByte-1] must be written only after the payload is set.
            for (int i=1; i<sendByte-1; i++)
            {
                sum += txb[i];
            }
            sum &= 0x7F;
            return sum;
        }
        //バッファの初期化
        private void ClearInBuffer()
        {
            for (int i = 0; i < RX_BUF_COUNT; i++)
            { 
                rxb[i] = 0x00;
            }
            // Stale bytes from an earlier, late reply are discarded so the next read lines up with
            // this command's reply.
            serialport.DiscardInBuffer();
        }
        private void ClearOutBuffer()
        {
            for (int i = 0; i < TX_BUF_COUNT; i++)
            {
                txb[i] = 0x00;
            }
            serialport.DiscardOutBuffer();
        }


        //ポートを開く
        public void OpenPort()
        {
            serialport.Open();
        }
        //ポートを閉じる
        public void ClosePort()
        {
            if(serialport.IsOpen == true)
            {
                serialport.Close();
            }
        }

        public int Ping()
        {
            this.txb[0] = 228;
            this.sendByte = 1;
            this.readByte = 1;
            this.ClearInBuffer();
            // Ping sends a single command byte and expects only an ACK; no checksum is involved.
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new Exception("Time Out Exception");
            }

            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        public String GetFirmwareVersion()
        {
            this.txb[0] = 229;
            this.sendByte = 1;
            this.ClearInBuffer();
            this.readByte = 5;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new Exception("Time Out Exception");
            }

            // Reply is ACK, three version bytes, and a checksum; for bytes 1,2,3 the string is
            // "1.2.3".
            if ((rxb[0] == ACK1) && rxbCheckSum())
            {
                string fwStr = rxb[1] + "." + rxb[2] + "." + rxb[3];
                this.FirmVerStr = fwStr;
                return fwStr;
            }
            else return null;
        }

        ///Drive command
        ///The checksum is given by the caller.
        public int SetPosCST(Position srcPos, byte sum)
        {
            // The drive frame is 27 bytes: command, speed, 24 joints, checksum, which happens to
            // equal RX_BUF_COUNT.
            this.sendByte = RX_BUF_COUNT;
            this.txb[0] = 253;
            this.txb[1] = srcPos.Speed;

            for (int i = 0; i < 24; i++)
            {
                this.txb[i + 2] = srcPos.Pos[i];
            }
            // The caller's checksum is sent unchecked; a wrong value gets the robot's NAK and -1.
            this.txb[26] = sum;

            this.ClearInBuffer();
            this.readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //駆動時のタイムアウト発生
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new Exception("Time Out Exception");
            }

            if (rxb[0] == ACK1)
                return 0;

            else
                return -1;
        }

       /// Drive command with the computed checksum.
       ///<param name="srcPos">source position parameter</param>
        public int SetPos(Position srcPos)
        {
            this.sendByte = RX_BUF_COUNT;
            this.txb[0] = 253;
            this.txb[1] = srcPos.Speed;

            for (int i = 0; i < 24; i++)
            {
                this.txb[i + 2] = srcPos.Pos[i];
            }
            // Computed over txb[1..25], that is the speed and the 24 joints.
            this.txb[26] = getTxbCheckSum();

            this.ClearInBuffer();
            this.readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //タイムアウト
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            if (rxb[0] == ACK1)
                return 0;
            else
                return -1;
        }

        //全モータのポジションを取得する．
        public Position GetPos()
        {
            //set main command
            this.sendByte = 1;
            this.txb[0] = 252;

            //clear buffer
            this.ClearInBuffer();

            //prepare read and write
            this.readByte = 26;
            this.serialport.Write(this.txb, 0, this.sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb
            if ((rxb[0] == ACK1) && this.rxbCheckSum())
            {
                byte[] wk = new byte[24];
                Array.Copy(this.rxb, 1, wk, 0, 24);
                // Speed is not part of the reply, so the returned Position carries 0.
                Position recvPos = new Position(0x00, wk);
                return recvPos;
            }
            else
            {
                return null;
            }
        }
        /// Set the current position of the robot to the home position.
        /// <returns>Get ACK (0) if successful, otherwise return -1.
        /// Throws a new Exception ("Time Out Exception") if sent or received times out.
       /// </returns>
        public int SetHomePos()
        {
            //set main command
            this.sendByte = 1;
            this.txb[0] = 251;

            //clear buffer
            this.ClearInBuffer();
            this.readByte = 1;
            this.serialport.Write(this.txb, 0, this.sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            if (rxb[0] == ACK1)
            {
                // A new home invalidates the cache, so the next ReadHomePos queries the robot
                // again.
                fReadHome = false;//Home Re-read
                return 0;
            }
            else
            {
                return -1;
            }
        }

       ///Reads the home position.
        public Position ReadHomePos()
        {
            // After one successful read the cached Home is returned with no serial traffic until
            // SetHomePos clears the flag.
            if (fReadHome == true)
            {
                return new Position(0x00, Home);
            }

            //set main command
            sendByte = 1;
            this.txb[0] = 250;

            //clear buffer
            this.ClearInBuffer();

            //prepare read and write
            this.readByte = 26;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //checkrxb
            if (rxb[0] == ACK1 && rxbCheckSum())
            {
                fReadHome = true;
                byte[] wk = new byte[24];
                Array.Copy(rxb, 1, wk, 0, 24);
                Home = wk;
                Position recvPos = new Position(0x00, wk);
                return recvPos;
            }
            else
            {
                return null;
            }
        }

       /// This command writes a position of the motion.
        public int WritePos(byte motNo, byte posIndex, Position srcPos)
        {
            // A byte is never below 0, so only the upper bounds take effect: motions 0..39, poses
            // 0..39.
            if (motNo < 0 || motNo > 39
                || posIndex < 0 || posIndex > 39)
            {
                throw new System.Exception("The argument is illegal. < " + motNo + " , " + posIndex + " >");
            }

            //set main command
            this.sendByte = TX_BUF_COUNT;
            this.txb[0] = 249;
            this.txb[1] = motNo;
            this.txb[2] = posIndex;
            this.txb[3] = srcPos.Speed;

            for (int i = 0; i < 24; i++)
            {
                this.txb[i + 4] = srcPos.Pos[i];
            }
            // 29-byte frame: command, motion, index, speed, 24 joints, checksum at txb[28].
            this.txb[28] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //teimout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb[0]
            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// This command writes a gain position of the motion.
        /// <param name="motNo"> motion No.</param>
        ///<param name="posIndex">motion's position index number</param>
        ///<param name="srcPos">motion's position data</param>
        public int WritePos(byte motNo, byte posIndex, GainPosition srcPos)
        {
            int i;
            if (motNo < 0 || motNo > 39 || posIndex < 0 || posIndex > 39)
            {
                throw new Exception("The argument is illegal. < " + motNo + " , " + posIndex + " >");
            }

            //set main command
            sendByte = TX_BUF_COUNT;
            txb[0] = 249;
            txb[1] = motNo;
            txb[2] = posIndex;
            txb[3] = srcPos.Speed;

            //setting joint data
            for (i = 0; i < 24; i++)
            {
                // Each joint is shifted by GAIN_OFFSET (6) on the wire; a value of -6 is sent as
                // 0, and ReadPos subtracts the same 6.
                this.txb[i + 4] = (byte)(srcPos.Pos[i] + GAIN_OFFSET);
            }
            txb[28] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check3 rxb[0]
            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

       /// This is a command to read the details of the motion
       ///<param name="MotNo">motion No</param>
       ///<param name="IndexPos">motion position index number</param>
        public AbstractPosition ReadPos(byte MotNo, byte IndexPos)
        {
            //adequately check the arguments
            if (MotNo < 0 || MotNo > 39 || IndexPos < 0
                || IndexPos > 39)
            {
                throw new System.Exception("The argument is illegal.");
            }
            //set main command
            this.sendByte = 4;
            txb[0] = 248;
            txb[1] = MotNo;
            txb[2] = IndexPos;
            txb[3] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            //prepare read and write
            this.readByte = RX_BUF_COUNT;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb
            if (rxb[0] == ACK1 && rxbCheckSum())
            {
                byte[] wk;
                // rxb[1] is the pose kind: 10 and 11 are decoded as gain poses from four joint
                // slots, and every other value is a plain position.
                switch (rxb[1])
                {
                    case 10:
                    case 11:
                        wk = new byte[24];
                        // wk[i] is joint i: the speed byte rxb[1] is not copied.
                        Array.Copy(rxb, 2, wk, 0, 24);
                        //remove the gain offset from the values
                        int WAIST = wk[13] - GAIN_OFFSET;
                        int WRIST = wk[12] - GAIN_OFFSET;
                        int HAND = wk[18] - GAIN_OFFSET;
                        int WHEEL = wk[17] - GAIN_OFFSET;

                        GainPosition cPos = new GainPosition(rxb[1], WRIST, WAIST, WHEEL, HAND);
                        return cPos;
                    default:
                        byte[] wk2 = new byte[25];
                        // Copies the kind/speed byte plus 24 joints into the 25-byte form
                        // Position(byte[]) takes.
                        Array.Copy(this.rxb, 1, wk2, 0, 25);
                        Position recvPos = new Position(wk2);
                        return recvPos;
                }
            }
            else
            {
                return null;
            }
        }

       /// This is a command to write the number of postures of motion.
       ///<param name="MotNo">motion No</param>
       ///<param name="Count">motion posture number</param>
        public int WritePosNum(byte MotNo, byte Count)
        {
            // Count can reach 40 because it is a number of poses, while a pose index stops at 39.
            if (MotNo < 0 || MotNo > 39 || Count < 0 || Count > 40)
            {
                throw new System.Exception("The argument is illegal. < " + MotNo + " , " + Count + " >");
            }

            //set main command
            this.sendByte = 4;
            this.txb[0] = 247;
            this.txb[1] = MotNo;
            this.txb[2] = Count;
            this.txb[3] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb[0]
            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// This is the command to read the number of postures of motion.
        /// <param name="MotNo">motion No</param>
        public int ReadPosNum(byte MotNo)
        {
            //adequately check the argument
            if (MotNo < 0 || MotNo > 39)
            {
                throw new System.Exception("The argument is illegal.");
            }

            //set main command
            this.sendByte = 3;
            this.txb[0] = 246;
            this.txb[1] = MotNo;
            this.txb[2] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            //prepare  read and write
            readByte = 3;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb
            if (rxb[0] == ACK1 && rxbCheckSum())
            {
                // Reply byte 1 is the stored pose count, from 0 up to 40.
                return rxb[1];
            }
            else
            {
                return -1;
            }
        }

        /// This is a command to write the scenario.
        /// <param name="ScenNo">scenario No</param>
        ///<param name="IndexMot">motion index number of the scenario</param>
        ///<param name="MotNo">Store motion</param>
	    public int WriteMot(byte ScenNo, byte IndexMot, byte MotNo)
	    {
		    //adequately check the arguments
		    if(ScenNo < 0 || ScenNo > 3
			    || IndexMot < 0 || IndexMot > 199
			    || MotNo < 0 || MotNo > 39){
			    // 4 scenarios, each with up to 200 motion slots (0..199).
			    throw new System.Exception("The argument is illegal.");
		    }

		    //set main command
		    this.sendByte = 5;
		    this.txb[0] = 245;
		    this.txb[1] = ScenNo;
		    this.txb[2] = IndexMot;
		    this.txb[3] = MotNo;
		    this.txb[4] = getTxbCheckSum();

		    //clear buffer
		    this.ClearInBuffer();
		    //，prepare read and write
		    this.readByte = 1;
		    this.serialport.Write(txb, 0, sendByte);
		    TryToRead();

		    //timeout occured
		    if(fTimeOut == true){
			    fTimeOut = false;
			    throw new System.Exception("Time Out Exception");
		    }

		    //check rxb[0]
		    if(rxb[0] == ACK1)
			    return 0;
		    else
			    return -1;
	    }

        /// This is a command to read the scenario.
        /// <param name="ScenNo">scenario No</param>
        /// <param name="IndexMot">motion index number of the scenario</param>
        /// <returns>  Get motion No if successful, otherwise return -1.
        ///Throws a new Exception ("Time Out Exception") if sent or received times out.
        /// </returns>
        public int ReadMot(byte ScenNo, byte IndexMot)
	    {
            if (ScenNo < 0 || ScenNo > 3 || IndexMot < 0 || IndexMot > 199)
            {
                throw new System.Exception("The argument is illegal.");
            }

            //set main command
            this.sendByte = 4;
            this.txb[0] = 244;
            this.txb[1] = ScenNo;
            this.txb[2] = IndexMot;
            this.txb[3] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            //prepare read and write
            readByte = 3;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb
            if (rxb[0] == ACK1 && rxbCheckSum())
            {
                return rxb[1];
            }
            else
            {
                return -1;
            }
        }

        /// This is the command to write the number of motions.
        /// <param name="ScenNo">scenario No</param>
        /// <param name="Count">motion number</param>
        public int WriteMotNum(byte ScenNo, byte Count)
        {
            //adequately check the arguments
            if (ScenNo < 0 || ScenNo > 3 || Count < 0 || Count > 200)
            {
                throw new System.Exception("The argument is illegal.");
            }

            //set main command
            this.sendByte = 4;
            this.txb[0] = 243;
            this.txb[1] = ScenNo;
            this.txb[2] = Count;
            this.txb[3] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            //prepare read and write
            this.readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb[0]
            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// This is a command to read the number of motions.
        ///<param name="ScenNo">scenario No</param>
        public int ReadMotNum(byte ScenNo)
        {
            //adequately check the arguments
            if (ScenNo < 0 || ScenNo > 3)
            {
                throw new System.Exception("The argument is illegal.");
            }

            //set main command
            this.sendByte = 3;
            this.txb[0] = 242;
            this.txb[1] = ScenNo;
            this.txb[2] = getTxbCheckSum();

            //clear buffer
            ClearInBuffer();
            //prepare read and write
            readByte = 3;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb
            if (rxb[0] == ACK1 && rxbCheckSum())
            {
                return rxb[1];
            }
            else
            {
                return -1;
            }
        }

        /// This is the command to write the trim value.
        /// <param name="srcTrim">trim source</param>
        public int WriteTrim(Trim srcTrim)
        {
            this.sendByte = 26;
            this.txb[0] = 233;

            for (int i = 0; i < 24; i++)
            {
                // Each trim is shifted by TRIM_OFFSET (20) to fit a byte, so -20..235 maps onto
                // 0..255; a trim of -3 goes out as 17.
                this.txb[i + 1] = (byte)(srcTrim.Pos[i] + TRIM_OFFSET);
            }
            this.txb[25] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            //prepare read and write
            this.readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb[0]
            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// This is the command to read the trim value.
        ///Return <returns> Get the trim value if the reception succeeds, otherwise return the trim value null.
        ///[Note] Throws a new Exception ("Time Out Exception") if sent or received times out.
        /// </returns>
        public Trim ReadTrim()
        {
            //set main command
            this.sendByte = 1;
            this.txb[0] = 232;

            //clear buffer
            this.ClearInBuffer();
            //prepare read and write
            readByte = 26;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb
            if (rxb[0] == ACK1 && rxbCheckSum())
            {
                Trim newTrim = new Trim();
                for (int i = 0; i < 24; i++)
                {
                    // Reverses the write offset: a received 17 gives a trim of -3.
                    newTrim.Pos[i] = rxb[i + 1] - TRIM_OFFSET;
                }
                return newTrim;
            }
            else
            {
                return null;
            }
        }

        /// This is a command to play a motion.
        /// <param name="MotNo">motion No</param>
        ///<returns> Get ACK (0) if the reception succeeds, otherwise return -1.
        ///[Note] Throws new Exception ("Time Out Exception") if sent or received times out.
        /// </returns>
        public int PlayMot(byte MotNo)
        {
            //adequately check the arguments
            if (MotNo < 0 || MotNo > 39)
            {
                throw new System.Exception("The argument is illegal.");
            }

            //set main command
            this.sendByte = 3;
            this.txb[0] = 239;
            this.txb[1] = MotNo;
            this.txb[2] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            //prepare read and write
            this.readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb[0] and return
            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// This is a command to play a scenario.
        /// <param name="ScenNo">scenario No</param>
        public int PlayScen(byte ScenNo)
        {
            //adequately check the arguments
            if (ScenNo < 0 || ScenNo > 3)
            {
                throw new System.Exception("The argument is illegal.");
            }

            //set main command
            this.sendByte = 3;
            this.txb[0] = 238;
            this.txb[1] = ScenNo;
            this.txb[2] = getTxbCheckSum();

            //clear buffer
            this.ClearInBuffer();
            //prepare read and write
            this.readByte = 1;
            this.serialport.Write(txb, 0, sendByte);
            TryToRead();

            //timeout occured
            if (fTimeOut == true)
            {
                fTimeOut = false;
                throw new System.Exception("Time Out Exception");
            }

            //check rxb[0] and return
            if (rxb[0] == ACK1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
    }
}
