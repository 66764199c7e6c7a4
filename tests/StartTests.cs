/*
 * Runs the terminal against a live socket: a Peer connects a VT100 to a local server end. Tests
 * push bytes through Server, read what the terminal sends with Read, and press menu items to
 * connect, hide and exit. Error paths are driven with Answer.Box, whose Done returns the message
 * shown, and the chosen button decides whether the terminal is hidden.
 */
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
using belmeVik;

namespace belmeVik.Tests
{
    public class StartTests
    {
        [Fact]
        public void ConnectShowsTheServersText()
        {
            using (var p = new Peer())
            {
                Assert.True(p.Vt.Visible);
                Assert.True(p.Vt.isConnected);
                p.Send("hello\r\nworld");
                // Row 1 is awaited first; the text came in one send, so once world is shown, hello
                // is expected on row 0.
                Peer.WaitFor(() => p.Row(1) == "world");
                Assert.Equal("hello", p.Row(0));
            }
        }

        [Fact]
        public void ExitHidesTheTerminalAndTheNextConnectStartsAnew()
        {
            var idle = new VT100();
            using (var p = new Peer())
            {
                // A terminal that never connected does not wait on another one's connection.
                Assert.True(System.Threading.Tasks.Task.Run(() => idle.Disconnect()).Wait(2000));
                idle.Dispose();
                VT100 first = p.Vt;
                Socket old = p.Server;
                p.Item(0).PerformClick();
                Assert.False(first.Visible);
                // The hidden terminal still sends keys over the old connection until the next
                // connect.
                p.Key('a');
                Assert.Equal(new byte[] { (byte)'a' }, p.Read(1));
                p.Connect();
                Assert.Same(first, p.Vt);
                Assert.True(p.Vt.Visible);
                // Receive returning 0 means the old connection was closed in an orderly way when
                // the same VT100 reconnected.
                Assert.Equal(0, old.Receive(new byte[1]));
                p.Send("again");
                Peer.WaitFor(() => p.Row(0) == "again");
            }
        }

        [Fact]
        public void MainExitDisconnectsTheTerminal()
        {
            using (var p = new Peer())
            {
                p.Main.Menu.MenuItems[1].MenuItems[2].PerformClick();
                Assert.True(p.Main.IsDisposed);
                // Exit both disposes the main form and shuts the connection, which the server end
                // sees as a zero-byte read.
                Assert.Equal(0, p.Server.Receive(new byte[1]));
            }
        }

        [Fact]
        public void FailedConnectAndTypingWhileDownShowErrors()
        {
            // Binding port 0 picks a free port, and stopping the listener leaves nothing there, so
            // the connect is refused.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string port = ((IPEndPoint)l.LocalEndpoint).Port.ToString();
            l.Stop();
            var m = new MainForm();
            m.Show();
            Peer.Field<TextBox>(m, "tbServer").Text = "127.0.0.1";
            Peer.Field<TextBox>(m, "tbPort").Text = port;
            // No keeps the terminal visible though it is not connected, while Yes to the later
            // error hides it.
            var box = Answer.Box(DialogResult.No);
            m.Menu.MenuItems[0].PerformClick();
            Assert.Equal("Can not to connect to host !\r\nHide terminal ?", box.Done());
            VT100 vt = Peer.Field<VT100>(m, "vt");
            Assert.False(vt.isConnected);
            Assert.True(vt.Visible);

            box = Answer.Box(DialogResult.Yes);
            vt.SocketSend(new byte[] { (byte)'x' });
            Assert.Equal("Connection is down !\r\nHide terminal ?", box.Done());
            Assert.False(vt.Visible);
            m.Dispose();
        }

        [Fact]
        public void LostConnectionShowsItsError()
        {
            using (var p = new Peer())
            {
                var box = Answer.Box(DialogResult.Yes);
                p.Server.Close();
                Assert.Equal("Server close connection !\r\nHide terminal ?", box.Done());
                Peer.WaitFor(() => !p.Vt.Visible);
                Assert.False(p.Vt.isConnected);
            }
        }

        [Fact]
        public void FontSizeSetsTheGridAndTheWindowSize()
        {
            using (var p = new Peer(font: "10"))
            {
                Terminal t = p.Vt.TerminalControl;
                Assert.Equal(10, t.FontSize);
                // Columns are the client width divided by the glyph width, rounded down.
                Assert.Equal(t.ClientSize.Width / t.iFntX, CharPanel.iSizeX);
                int wide = CharPanel.iSizeX;
                t.FontSize = 16;
                Assert.True(CharPanel.iSizeX < wide);
                // The single-byte size casts match the zero high bytes only while both sizes stay
                // below 256.
                Assert.Equal(new byte[] { 255, 250, 31, 0, (byte)CharPanel.iSizeX, 0, (byte)CharPanel.iSizeY, 255, 240, 0, 0 }, p.Read(11));
                p.Vt.ClientSize = new System.Drawing.Size(300 * t.iFntX, p.Vt.ClientSize.Height);
                Assert.Equal(300, CharPanel.iSizeX);
                // Sizes go as 16-bit values, high byte first: 300 columns are 01 2c.
                Assert.Equal(new byte[] { 255, 250, 31, 1, 44, 0, (byte)CharPanel.iSizeY, 255, 240, 0, 0 }, p.Read(11));
                // Smaller than one glyph, as a minimised window is, the grid stays as it was.
                t.Size = new System.Drawing.Size(t.iFntX - 1, t.iFntY - 1);
                Assert.Equal(300, CharPanel.iSizeX);
            }
        }
    }
}
