using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using belmeVik;

// The program keeps static state (connectDone, the telnet parser state, the colours).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace belmeVik.Tests
{
    /// <summary>
    /// A loopback telnet peer and a terminal connected to it through the main form's Connect.
    /// </summary>
    public sealed class Peer : IDisposable
    {
        public readonly MainForm Main = new MainForm();
        public VT100 Vt;
        public Socket Server;
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public Peer(string enc = "utf-8", int cr = 0, bool echo = false, string font = "8")
        {
            listener.Start();
            Field<TextBox>(Main, "tbServer").Text = "127.0.0.1";
            Field<TextBox>(Main, "tbPort").Text = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            Field<TextBox>(Main, "tbFont").Text = font;
            Field<ComboBox>(Main, "cbEnc").Text = enc;
            Field<ComboBox>(Main, "cbCR").SelectedIndex = cr;
            Field<CheckBox>(Main, "chkEcho").Checked = echo;
            Main.Show();
            Connect();
        }

        /// <summary>The main form's Connect, answered by this peer.</summary>
        public void Connect()
        {
            Main.Menu.MenuItems[0].PerformClick();
            Vt = Field<VT100>(Main, "vt");
            Server = listener.AcceptSocket();
            Server.ReceiveTimeout = 5000;
            Assert.Equal(new byte[] { 0xff, 0xfb, 0x1f }, Read(3));
        }

        public static byte[] B(params int[] b) { return b.Select(x => (byte)x).ToArray(); }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public CharPanel Screen { get { return Vt.TerminalControl.charPanel; } }

        public string Row(int y)
        {
            var sb = new StringBuilder();
            for (int x = 0; x < CharPanel.iSizeX; x++)
                sb.Append(Screen.Matrix[x, y].chr);
            return sb.ToString().TrimEnd();
        }

        public void Send(string text) { Server.Send(Encoding.UTF8.GetBytes(text)); }

        public byte[] Read(int n)
        {
            var buf = new byte[n];
            for (int got = 0, r = 1; got < n; got += r)
            {
                // The terminal answers from the form's thread, so the messages are pumped meanwhile.
                WaitFor(() => Server.Poll(0, SelectMode.SelectRead));
                r = Server.Receive(buf, got, n - got, SocketFlags.None);
                Assert.NotEqual(0, r);
            }
            return buf;
        }

        /// <summary>What the terminal sent within a short while.</summary>
        public byte[] ReadAvailable()
        {
            Pump(300);
            var buf = new byte[Server.Available];
            if (buf.Length > 0)
                Server.Receive(buf);
            return buf;
        }

        /// <summary>Text as VT100.OnReceive hands a received chunk on.</summary>
        public void Parse(string text) { Vt.Parsing(Encoding.UTF8.GetBytes(text)); }

        public void Key(char c) { Raise("OnKeyPress", new KeyPressEventArgs(c)); }

        public void KeyUp(Keys k) { Raise("OnKeyUp", new KeyEventArgs(k)); }

        public void KeyDown(Keys k) { Raise("OnKeyDown", new KeyEventArgs(k)); }

        void Raise(string on, EventArgs e)
        {
            typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Field<TextBox>(Vt, "tb"), new object[] { e });
        }

        /// <summary>The terminal's menu item at the path, e.g. 1, 0 for Menu / Ctl.</summary>
        public MenuItem Item(params int[] path)
        {
            Menu m = Vt.Menu;
            foreach (int i in path)
                m = m.MenuItems[i];
            return (MenuItem)m;
        }

        public static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
                Pump(10);
            Assert.True(done());
        }

        public static void Pump(int ms)
        {
            Application.DoEvents();
            Thread.Sleep(ms);
            Application.DoEvents();
        }

        public void Dispose()
        {
            Vt.Disconnect();
            Server.Close();
            listener.Stop();
            Vt.Dispose();
            Main.Dispose();
        }
    }

    /// <summary>
    /// Answers the next form of the named type that opens, from its own thread, and keeps the
    /// text it showed (a message box's message, or a form's caption).
    /// </summary>
    public sealed class Answer
    {
        public string Text;
        Exception Error;
        readonly Thread thread;

        public Answer(string type, Action<Form> act)
        {
            thread = new Thread(() =>
            {
                for (int i = 0; i < 500; i++)
                {
                    Form found = null;
                    try
                    {
                        // Until InvokeRequired holds, Invoke would run act here, on this thread.
                        foreach (Form f in Application.OpenForms)
                            if (f.GetType().Name == type && f.Visible && f.InvokeRequired)
                                found = f;
                    }
                    catch (InvalidOperationException) { }
                    if (found != null)
                    {
                        FieldInfo msg = found.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Text = msg != null ? (string)msg.GetValue(found) : found.Text;
                        try
                        {
                            found.Invoke(new MethodInvoker(() => act(found)));
                        }
                        catch (Exception e)
                        {
                            // A failed check closes the form, so that the test ends.
                            Error = e;
                            found.Invoke(new MethodInvoker(() => found.DialogResult = DialogResult.Abort));
                        }
                        return;
                    }
                    Thread.Sleep(20);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static Answer Box(DialogResult result)
        {
            return new Answer("MessageBoxForm", f => f.DialogResult = result);
        }

        public string Done()
        {
            for (int i = 0; i < 500 && thread.IsAlive; i++)
                Peer.Pump(10);
            Assert.False(thread.IsAlive);
            if (Error != null)
                throw Error;
            return Text;
        }
    }
}
