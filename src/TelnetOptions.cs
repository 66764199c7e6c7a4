namespace selvoNor
{
    /// <summary>
    /// Telnet option numbers that the negotiation compares.
    /// </summary>
    public enum TelnetOptions : byte
    {
        ECHO = 1,
        SGA = 3,
        TYPE = 24,
        NAWS = 31,
        EXOPL = 255
    }
}
