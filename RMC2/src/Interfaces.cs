namespace RMC2
{
	/// <summary>
	/// "POSCHANGED"通知時のハンドラ用
	/// </summary>
	/// <param name="pos">変更後のポジション</param>
	public delegate void PositionChangeEventHandler(AbstractPosition pos);
	/// <summary>
	/// "EEND"通知時のハンドラ用
	/// 緊急停止が発生した際に、
	/// 通知を受けたフォームなどは、
	/// 再開する場合などにMANMODEを
	/// ロボットに送信する必要がある。
	/// </summary>
	public delegate void IrregularEndEventHandler();

	/// <summary>
	/// 各種状態が変化した際にイベント
	/// </summary>
	public delegate void StateChangedEventHandler();
}
