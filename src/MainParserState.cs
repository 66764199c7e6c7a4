namespace belmeVik
{
    /// <summary>
    /// States of the telnet command parser in VT100.Parsing; MAIN is the start state.
    /// </summary>
    public enum MainParserState
    {
        MAIN,
        IAC,
        OPTIONS,
        SUB
    }
}
