using System.Net.Sockets;

namespace belmeVik
{
    /// <summary>
    /// What one asynchronous receive works on: the socket and the buffer it fills.
    /// </summary>
    public class ReadStateObject
    {
        public Socket socket;
        public byte[] buffer = new byte[4096];
    }
}
