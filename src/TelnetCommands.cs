namespace selvoNor
{
    /// <summary>
    /// Telnet command codes (RFC 854) that follow an IAC byte.
    /// </summary>
    public enum TelnetCommands : byte
    {
        SE = 240,
        SB = 250,
        WILL = 251,
        WONT = 252,
        DO = 253,
        DONT = 254,
        IAC = 255
    }
}
