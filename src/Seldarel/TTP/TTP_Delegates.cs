namespace Seldarel.TTP
{
  /// <summary>
  /// Is signed by receiving of ttp messages
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void MessageReceivedEventHandler(object sender, MessageReceived_EventArgs e);

  /// <summary>
  /// Is signed by receiving of Debug output from ttp class
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void DebugPrintEventHandler(object sender, DebugPrint_EventArgs e);

  /// <summary>
  /// Is signed by a ttp event (connection, buttons, state changes)
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void TTPEventHandler(object sender, TTP_EventArgs e);
  /// <summary>
  /// Is signed by a ttp event (Power, PowerMode)
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void PowerModeEventHandler(object sender, PowerMode_EventArgs e);
}
