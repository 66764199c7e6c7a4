namespace belmeVik
{
	/// <summary>
	/// States of the escape-sequence parser in Terminal.AddChar; REGULAR is the start state.
	/// </summary>
	public enum TerminalState
	{
		REGULAR,
		ESC,
		CSI,
		G0,
		G1,
		MODE
	}
}
