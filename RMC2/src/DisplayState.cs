/*
 * Keeps one shared instance of the screen state that forms read and write: connection and sync
 * flags, firmware text, port name, current and previous pose, gain, trim, 40 motion slots with
 * playable flags and counts, and 4 scenario slots. It holds data only. Setting IsConnected is the
 * one place it calls out, by raising NotifyConnectionChange. Setting NowPos to a pose that differs
 * from the current one first moves the current pose into OldPos.
 */
using System;

namespace RMC2
{
	/// <summary>
	/// 画面表示状態を保持する
	/// 入力処理が存在するクラスではなく、データ保持のみを担当するクラスとする
	/// </summary>
	public class DisplayState
	{
		/// <summary>
		/// Raised on every set of IsConnected; with no subscriber nothing is raised.
		/// </summary>
		public event StateChangedEventHandler NotifyConnectionChange;
		public string FirmVerStr
		{
			get { return firmVerStr; }
			set { firmVerStr = value; }
		}
		/// <summary>
		/// Placeholder text shown as the firmware version until a real version string is assigned.
		/// </summary>
		private string firmVerStr = "[Please Connect to Robot]";
		private string comName = "";
		public string ComName
		{
			get { return comName; }
			set { comName = value; }
		}
		private bool isMotFormShowed = false;
		public bool IsMotFormShowed
		{
			get { return isMotFormShowed; }
			set { isMotFormShowed = value; }
		}
		private bool isScenFromShowed = false;
		public bool IsScenFromShowed
		{
			get { return isScenFromShowed; }
			set { isScenFromShowed = value; }
		}
		private bool isConnected = false;
		public  bool IsConnected
		{
			get { return isConnected; }
			set {isConnected = value;
				NotifyConnectionChange?.Invoke();
			}
		}
		private bool isSync = false;
		public bool IsSync
		{
			get { return isSync; }
			set { isSync = value; }
		}
		private Position nowPos = new Position();
		public Position NowPos
		{
			get { return nowPos; }
			set { 
				// Position.Equals compares speed and all 24 channels, so assigning an equal pose
				// leaves OldPos on the last different one. Both properties keep the references
				// passed in, not copies.
				if(!nowPos.Equals(value))
				{
					oldPos = nowPos;
				}
				nowPos = value; 
			}
		}
		private Position oldPos = new Position();
		public Position OldPos
		{
			get { return oldPos; }
			set { oldPos = value; }
		}
		private GainPosition nowGain = new GainPosition();
		public GainPosition NowGain
		{
			get { return nowGain; }
			set { 
				nowGain = value; 
			}
		}
		private int motIndex;
		public int MotIndex
		{
			get { return motIndex; }
			set { motIndex = value; }
		}
		private Motion[] nowMot = new Motion[40];
		public Motion[] NowMot
		{
			get { return nowMot; }
			set{nowMot = value;}
		}
		private bool[] motPlayable = new bool[40];
		public bool[] MotPlayable
		{
			get { return motPlayable; }
			set { motPlayable = value; }
		}
		private int scenIndex;
		public int ScenIndex
		{
			get { return scenIndex; }
			set { scenIndex = value; }
		}
		private Scenario[] nowScen = new Scenario[4];
		public Scenario[] NowScen
		{
			get { return nowScen; }
			set { nowScen = value; }
		}
		private int[] motCountList = new int[40];
		public int[] MotCountList
		{
			get { return motCountList; }
			set { motCountList = value; }
		}
		private static DisplayState instance = new DisplayState();
		private Trim nowTrim = new Trim();
		public Trim NowTrim
		{
			get { return nowTrim; }
			set { nowTrim = value; }
		}
		
		/// <summary>
		/// Private, so Instance is the only object. It fills every motion and scenario slot, so
		/// readers of the default arrays never meet null.
		/// </summary>
		private DisplayState()
		{
			for (int i = 0; i < 40; i++)
			{
				nowMot[i] = new Motion();
			}
			for (int i = 0; i < 4; i++)
			{
				nowScen[i] = new Scenario();
			}

		}
		public static DisplayState Instance
		{
			get { return instance; }
		}
	}
}
