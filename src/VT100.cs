/*
 * Runs a Telnet client in a Windows Forms window: it opens a TCP connection, answers a few Telnet
 * option requests, shows incoming text in a Terminal control and sends keystrokes and menu-chosen
 * key sequences back. Incoming data arrives in OnReceive on a thread-pool thread, is copied and
 * queued with BeginInvoke to Parsing on the form's thread. Parsing walks a state machine kept in
 * mpState through CommandParser, OptionsParser, SubParser and ProcessSE, then hands plain text to
 * TelnetParsing, which decodes it with enc and carries split characters over in RestBuff. Outgoing
 * user input goes through SocketSend, which applies the rsend line-ending rule and local echo;
 * negotiation replies go through SpecialSocketSend unchanged. connectDone links Disconnect to the
 * receive path's error handling, so Disconnect returns only after the callback has seen the closed
 * socket.
 */
using System;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using selvoNor;
using System.Text;

namespace belmeVik
{
    public class VT100 : Form 
    {
        /// <summary>
        /// Toggles in SubParser between the first byte after IAC SB and the byte after it. Nothing
        /// resets it on SE, so a subnegotiation with an odd number of bytes shifts the pairing for
        /// the next one.
        /// </summary>
        private Boolean isFirstByte = true;
        /// <summary>
        /// hideDelegate is wired to OnHide in the constructor and is called when the user answers
        /// Yes in ShowErrorMessage.
        /// </summary>
        public delegate void HideDelegate();
        public HideDelegate hideDelegate;
        /// <summary>
        /// Rebuilt on each Parsing and TelnetParsing call; it holds only the characters of the
        /// chunk just decoded before they go to the terminal.
        /// </summary>
        ArrayList arBuff = new ArrayList();	

        /// <summary>
        /// Used both to decode received text and to encode keystrokes and pasted slots. Nothing in
        /// this class assigns it, so it must be set before the first key is pressed or data
        /// arrives.
        /// </summary>
        public Encoding enc;
        /// <summary>
        /// Starts unset, is reset by Connect, and is set by every ShowErrorMessage call. Disconnect
        /// waits on it.
        /// </summary>
        private ManualResetEvent connectDone = new ManualResetEvent(false);

        /// <summary>
        /// The screen control. Parsed text goes into it through AddChar and AddBuffer, and Redraw
        /// repaints it.
        /// </summary>
        public Terminal terminal1;
        public delegate void SendBytesDelegate(byte[] buf);
        /// <summary>
        /// Points at SocketSend, so callers holding only the delegate get the same CR translation
        /// and local echo as typed keys.
        /// </summary>
        public SendBytesDelegate  SendBytes;

         
        /// <summary>
        /// Builds the form and its menus, links the terminal back to this form, and creates the
        /// paste history. Setting connectDone at the end lets a Disconnect that comes before any
        /// Connect return instead of waiting.
        /// </summary>
        public VT100()
        {
            InitializeComponent();

            // curParent gives the terminal a reference back to this form.
            terminal1.curParent = this;

            // History backs both the "History..." dialog and the ten "Past" slots.
            History = new Editor();
            
            SendBytes = new SendBytesDelegate(SocketSend);
            this.hideDelegate += new HideDelegate(OnHide);
            tb.Focus();
            connectDone.Set();
        }

        public void OnHide()
        {
            this.Hide();
        }
        /// <summary>
        /// Exposes the same Terminal instance the parser writes to, so outside code sees what the
        /// parser writes.
        /// </summary>
        public Terminal TerminalControl
        {
            get
            {
                return this.terminal1;
            }
        }
        /// <summary>
        /// Resolves the host, connects synchronously on the calling thread, offers NAWS and starts
        /// the asynchronous read loop. Each failure closes the socket where one exists, shows a box
        /// and returns. isConnected becomes true only when the first BeginReceive has been issued.
        /// </summary>
        public void Connect()
        {
            // Drops any partial character left over from an earlier connection, so it is not glued
            // to the new stream.
            RestBuff = null;
            // Turns message boxes back on; Disconnect switches them off.
            this.isShowMessage = true;
            sckt = new Socket(AddressFamily.InterNetwork,SocketType.Stream, ProtocolType.Tcp);  
            IPAddress ipAddress = null;
            try
            {
                ipAddress =  IPAddress.Parse(_sServerName);
            }
            catch
            {
                try
                {
                    ipAddress = Dns.GetHostByName(_sServerName).AddressList[0];
                }
                catch
                {
                    ShowErrorMessage("Unable resolve Hostname !");
                    return;
                }
            }
            // _iPort must already be set; IPEndPoint throws for a port outside 0 to 65535, and
            // that is not caught here.
            IPEndPoint ep = new IPEndPoint(ipAddress, this._iPort);
            try
            {
                sckt.Connect(ep);
            }
            catch
            {
                try
                {
                    sckt.Close();
                }
                catch { }
                ShowErrorMessage("Can not to connect to host !");
                return;
            }
            
            // Carries the socket and a reusable buffer to OnReceive. Every receive on this
            // connection fills the same buffer.
            ReadStateObject state = new ReadStateObject();
            state.socket = sckt;
            
            try
            {
                // Offers NAWS before any data is read. It is the option the window-size reports
                // below are sent under.
                SpecialSocketSend(new byte[]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.WILL,(byte)TelnetOptions.NAWS});
                // Reset and marked connected before the first receive starts, so a receive that
                // ends at once leaves both as its error path set them. From here until an error
                // path runs, Disconnect waits. Each terminal has its own connectDone.
                connectDone.Reset();
                this.isConnected = true;                                                                           
                sckt.BeginReceive(state.buffer, 0, state.buffer.Length, SocketFlags.None, new AsyncCallback(this.OnReceive), state);        
            }
            catch
            {
                try
                {
                    sckt.Close();
                }
                catch { }
                this.isConnected = false;
                ShowErrorMessage("Can not to read data !");
                return;
            }
        }
        /// <summary>
        /// Sends user-originated bytes. Only the first byte is checked for CR (13). With rsend 1
        /// that byte becomes LF (10). With rsend 2 the whole message is replaced by CR LF, so {13}
        /// becomes {13,10}. Any other rsend value leaves it as CR.
        /// </summary>
        public void SocketSend(byte[]msg)
        {
            if (msg.Length>0 && msg[0]==13 ) 
            {
                switch (this.rsend) 
                {
                    case 1:
                        msg[0]=10;
                        break;
                    case 2:
                        msg = new byte[2]{13,10};
                        break;
                }
            }
           
            // Local echo decodes the outgoing bytes with enc and writes them to the screen before
            // sending. It happens even when the connection is down, so the echo appears next to
            // the "Connection is down" box.
            if (this.isLocalEcho)
            {
                char[] chars = enc.GetChars(msg);
                            
                for (int i=0;i<chars.Length;i++)
                {
                    this.terminal1.AddChar(chars[i]);
                }  
                terminal1.Redraw();
            }
            // A failed send closes the socket and clears isConnected. The pending receive then
            // fails too, and its error path sets connectDone.
            if (sckt!=null && sckt.Connected)
            {
                try
                {
                    sckt.Send(msg);                
                }
                catch
                {
                    try
                    {
                        sckt.Close();
                    }
                    catch { }
                    this.isConnected = false;
                    ShowErrorMessage("Can not to send data !");                
                }
            }
            else
            {
                ShowErrorMessage("Connection is down !");
            }
        }
        /// <summary>
        /// Same send and failure handling as SocketSend but without CR translation or local echo.
        /// Telnet command bytes such as IAC WILL NAWS must go out exactly as built and must not
        /// appear on screen.
        /// </summary>
        private  void SpecialSocketSend(byte[]msg)
        {
            if (sckt!=null && sckt.Connected)
            {
                try
                {
                    sckt.Send(msg);                
                }
                catch
                {
                    try
                    {
                        sckt.Close();
                    }
                    catch { }
                    this.isConnected = false;
                    ShowErrorMessage("Can not to send data !");                
                }
            }
            else
            {
                ShowErrorMessage("Connection is down !");
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread. Each chunk is handed to Parsing on the
        /// form's thread; ShowErrorMessage is reached from here.
        /// </summary>
        private void OnReceive(IAsyncResult ar)
        {
            ReadStateObject state = (ReadStateObject)ar.AsyncState;
            // The state object, not the sckt field, supplies the socket, so this callback keeps
            // working on the socket it was started for.
            Socket s = state.socket;
            int iReceived = 0;
            try
            {
                // EndReceive throws once the socket has been closed, by Disconnect or by a failed
                // send. That is the normal way a closed connection ends up here.
                iReceived = s.EndReceive(ar);
            }
            catch
            {
                try
                {
                    s.Close();
                }
                catch { }
                this.isConnected = false;
                ShowErrorMessage("Connection lost !");                
                return;
            }
            
            if (iReceived>0)
            {            
                // The bytes are copied out because state.buffer is handed straight to the next
                // BeginReceive. Parsing runs later on the form's thread and would otherwise read
                // overwritten data.
                byte []bData = new byte[iReceived];
                Array.Copy(state.buffer,0,bData,0,iReceived);
                // BeginInvoke does not wait, so receiving continues while the form's thread works
                // through the queued chunks.
                this.BeginInvoke(new SendBytesDelegate(Parsing), new object[]{bData});
                try
                {
                    // The next read starts once this chunk is queued; the form's thread parses the
                    // chunks in order, one at a time.
                    s.BeginReceive(state.buffer, 0, state.buffer.Length, SocketFlags.None, new AsyncCallback(this.OnReceive), state);        
                }
                catch
                {
                    try
                    {
                        s.Close();                    
                    }
                    catch { }
                    this.isConnected = false;
                    ShowErrorMessage("Connection lost !");                
                }
            }
            else
            {                
                // A receive of zero bytes means the server closed its side. The socket is closed
                // here and the loop is not restarted.
                try
                {
                    s.Close(); 
                }
                catch { }
                this.isConnected = false;
                ShowErrorMessage("Server close connection !");                
            }
        }
        /// <summary>
        /// Called on the form's thread with one received chunk. Telnet command bytes at the start
        /// of the chunk drive the state machine one byte at a time, and the rest is treated as
        /// text.
        /// </summary>
        public void Parsing(byte[] bData)
        {
            // Reset per chunk so characters from an earlier chunk are not handed to the terminal
            // again.
            arBuff = new ArrayList();	
            
            for (int i=0;i<bData.Length;i++)
            {
                byte b = bData[i];
                // mpState persists across calls. For example, a chunk ending in IAC DO leaves
                // OPTIONS, and the next chunk's first byte is read as the option.
                switch ( mpState ) {
                    case MainParserState.MAIN:
                        if (b==(byte)TelnetCommands.IAC) 
                        {
                            mpState=MainParserState.IAC;
                            continue;
                        }
                        // From the first non-IAC byte, the rest of the chunk goes to the screen as
                        // text and the loop ends. Any IAC bytes after it are not handled by this
                        // switch.
                        byte []bTelnet = new byte[bData.Length-i];
                        Array.Copy(bData,i,bTelnet,0,bData.Length-i);
                        i=bData.Length;
                        TelnetParsing(bTelnet);
                        break;
                    case MainParserState.IAC:
                        // The byte after IAC is read as a command verb; CommandParser decides the
                        // next state.
                        this.CommandParser((TelnetCommands)b);
                        break;
                    case MainParserState.OPTIONS:
                        // The byte after WILL, WONT, DO or DONT is the option number.
                        // OptionsParser replies and returns to MAIN.
                        this.OptionsParser((TelnetOptions)b);
                        break;
                    case MainParserState.SUB:
                        // Every byte inside IAC SB ... is passed to SubParser until the closing
                        // IAC moves the state back to IAC.
                        this.SubParser((TelnetOptions)b);
                        break;
                    default:
                        break;
                }                                               
            }
            // Redraws only when nothing more is waiting on the socket. During a burst, the chunk
            // that drains the socket does the repaint instead of every chunk repainting.
            if (sckt.Available == 0)
            {                  
                this.terminal1.Redraw();
            }
        }
        /// <summary>
        /// Decodes text bytes, first prefixing any bytes a previous chunk could not turn into whole
        /// characters, and appends the characters to the terminal.
        /// </summary>
        internal void TelnetParsing(byte[] bData)
        {            
            byte []bSource;
            
            if (RestBuff == null)
            {
                bSource =new byte[bData.Length];
                bData.CopyTo(bSource,0);             
            }
            else
            {
                bSource =new byte[RestBuff.Length + bData.Length];
                RestBuff.CopyTo(bSource,0);
                bData.CopyTo(bSource,RestBuff.Length);                
            }             
            
            // GetChars is given the whole combined array. Trailing bytes that do not form a
            // character are handled by the count check below.
            char[] chars = enc.GetChars(bSource);
                         
            arBuff = new ArrayList();
            for (int i=0;i<chars.Length;i++)
            {
                arBuff.Add(chars[i]);    
            }
            // The terminal receives the characters in arrival order, and one call per chunk keeps
            // them in that order.
            this.terminal1.AddBuffer(arBuff);

            // The leftover count is the input size minus the byte size of the decoded characters.
            // For example, 5 input bytes whose characters re-encode to 4 bytes leave the last byte
            // in RestBuff for the next chunk.
            int iLength = bSource.Length - this.enc.GetByteCount(chars);
            
            if ( iLength == 0 ) 
            {
                this.RestBuff = null;
                return;
            }
            this.RestBuff = new byte[iLength];
            Array.Copy(bSource,bSource.Length - iLength,this.RestBuff,0,iLength);           
        }
        /// <summary>
        /// Sets the next state from the byte that followed IAC. Verbs that take an option and SB
        /// switch states; SE finishes a subnegotiation.
        /// </summary>
        private void CommandParser(TelnetCommands cmd)
        {
            switch ( cmd )
            {
                case TelnetCommands.WILL:
                case TelnetCommands.WONT:
                case TelnetCommands.DO:
                case TelnetCommands.DONT:
                    // The verb is kept for OptionsParser, which gets the next byte.
                    tc=cmd;          
                    mpState = MainParserState.OPTIONS;
                    break;
                case TelnetCommands.SB:
                    mpState = MainParserState.SUB;
                    break;
                case TelnetCommands.SE:
                    ProcessSE();
                    break;

                // A doubled IAC returns to MAIN without adding the 255 byte to the screen.
                case TelnetCommands.IAC:
                    mpState = MainParserState.MAIN;
                    break;

                // Any other command, such as one carrying no option byte, is dropped and parsing
                // returns to text.
                default:            
                    mpState = MainParserState.MAIN;
                    break;
            } 
        
        }
        private void ProcessSE()
        {                      
            // Answers when the subnegotiation for TYPE ends, the option DO TYPE accepts. The reply
            // is framed by IAC SB and IAC SE.
            if (this.bSub == (byte)TelnetOptions.TYPE)
            {                
                SpecialSocketSend(new byte[]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.SB,(byte)TelnetOptions.TYPE,
                    0x00,0x56,0x54,0x31,0x30,0x30,(byte)TelnetCommands.IAC,(byte)TelnetCommands.SE});
            }                
            mpState = MainParserState.MAIN;
        }
        /// <summary>
        /// Sets connectDone on every call, even when no box is shown, so any error path releases a
        /// waiting Disconnect.
        /// </summary>
        private void ShowErrorMessage(string msg )
        {
            try 
            { 
                connectDone.Set();
            }
            catch
            { }
            
            // isShowMessage is false after Disconnect, so errors caused by closing the socket on
            // purpose stay silent.
            if (this.isShowMessage)
            {
                // A box asked for on the socket callback thread is shown on the form's thread:
                // Mono's Windows Forms crashes when two threads draw at once, as when a send on
                // the form's thread fails while the callback reports the same lost connection.
                if (this.InvokeRequired)
                {
                    // Invoke waits until the box has been answered, so the receive callback thread
                    // stays blocked until then.
                    this.Invoke(new MethodInvoker(delegate { ShowErrorMessage(msg); }));
                    return;
                }
                if (MessageBox.Show(msg + "\r\nHide terminal ?","Error !",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1 
                    ) == DialogResult.Yes)
                {
                    // This runs on the form's thread, where Invoke calls the delegate directly.
                    this.Invoke(this.hideDelegate);                    
                }
            }
        }

        /// <summary>
        /// Closes the connection and waits for the receive side to finish. isShowMessage is cleared
        /// first, so the callback's error path shows no box and does not Invoke onto the form's
        /// thread, which may be the one blocked here.
        /// </summary>
        public void Disconnect()
        {            
            this.isShowMessage = false;
            this.isConnected = false;
            try
            {
                // Closing makes the pending BeginReceive complete. OnReceive then runs its error
                // path, which sets connectDone.
                sckt.Close();
            }
            catch { }
            // Blocks until ShowErrorMessage has run. After a Connect that failed before Reset,
            // connectDone is still set and this returns at once.
            connectDone.WaitOne();
        }

        /// <summary>
        /// Stores subnegotiation bytes: the first goes to bSub (the option) and the second to
        /// bSubValue. Later bytes alternate between the two.
        /// </summary>
        private void SubParser(TelnetOptions opt)
        {
            // A byte equal to EXOPL moves to the IAC state, so the next byte is read as a command,
            // normally SE.
            if (opt == TelnetOptions.EXOPL)
            {
                mpState =  MainParserState.IAC;
                return;
            }
            if (isFirstByte) 
            {
                this.bSub = (byte)opt;
                isFirstByte=false;
                }
            else        
            {
                this.bSubValue = (byte)opt;
                isFirstByte=true;
            }
        }
        /// <summary>
        /// Answers WILL, WONT, DO or DONT for one option, with the verb taken from tc. Each path
        /// sends a three- or nine-byte reply and returns to MAIN.
        /// </summary>
        private void OptionsParser(TelnetOptions opt)
        {
            // SGA and ECHO are accepted both ways: DO gets WILL and WILL gets DO. WONT and DONT
            // for them fall through to the refusals below.
            if (opt==TelnetOptions.SGA)
            {
                if (this.tc==TelnetCommands.DO)
                {                    
                    byte []bCmd= new byte[3]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.WILL, (byte)opt};
                    SpecialSocketSend(bCmd);
                    mpState =  MainParserState.MAIN;
                    return;
                }
                if (this.tc==TelnetCommands.WILL)
                {
                    byte []bCmd= new byte[3]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.DO, (byte)opt};
                    SpecialSocketSend(bCmd);
                    mpState =  MainParserState.MAIN;
                    return;
                }
            }
            if (opt==TelnetOptions.ECHO)
            {
                if (this.tc==TelnetCommands.DO)
                {                    
                    byte []bCmd= new byte[3]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.WILL, (byte)opt};
                    SpecialSocketSend(bCmd);
                    mpState =  MainParserState.MAIN;
                    return;
                }
                if (this.tc==TelnetCommands.WILL)
                {
                    byte []bCmd= new byte[3]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.DO, (byte)opt};
                    SpecialSocketSend(bCmd);
                    mpState =  MainParserState.MAIN;
                    return;
                }            
            }
            // Under DO, TYPE is accepted, and the terminal type follows later through ProcessSE.
            // NAWS is answered at once with the current size.
            if (this.tc==TelnetCommands.DO)
            {                
                
                if (opt==TelnetOptions.TYPE)
                {
                    byte []bCmd= new byte[3]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.WILL, (byte)opt};
                    SpecialSocketSend(bCmd);
                    mpState =  MainParserState.MAIN;
                    return;
                }
                if (opt==TelnetOptions.NAWS)
                {
                    // Example: 80 by 24 gives ff fa 1f 00 50 00 18 ff f0, and 300 columns 01 2c.
                    byte []bCmd= new byte[9]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.SB,(byte)TelnetOptions.NAWS,
                        0,0,0,0,(byte)TelnetCommands.IAC,(byte)TelnetCommands.SE};
                    // The size comes from static CharPanel.iSizeX and iSizeY, not from this form's
                    // client area.
                    SetNAWSSize(bCmd,CharPanel.iSizeX,CharPanel.iSizeY);
                    
                    SpecialSocketSend(bCmd);
                    mpState =  MainParserState.MAIN;
                    return;
                }
            }
            // Every other option is refused: DO or DONT gets WONT, and WILL or WONT gets DONT.
            if (this.tc==TelnetCommands.DO || this.tc==TelnetCommands.DONT)
            {                    
                byte []bCmd= new byte[3]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.WONT, (byte)opt};
                SpecialSocketSend(bCmd);
            }
            else
            {
                byte []bCmd= new byte[3]{(byte)TelnetCommands.IAC,(byte)TelnetCommands.DONT, (byte)opt};
                SpecialSocketSend(bCmd);
            }
            mpState =  MainParserState.MAIN;
            return;
        }

        /// <summary>
        /// Reports a new window size to the server, for example after the terminal is resized.
        /// Nothing is sent when the socket is not connected.
        /// </summary>
        public void NAWS(int x,int y)
        {
            if (sckt.Connected)
            {
                byte []bCmd= new byte[10]
                    {(byte)TelnetCommands.IAC,(byte)TelnetCommands.SB,(byte)TelnetOptions.NAWS,0,0,0,0,
                    (byte)TelnetCommands.IAC,(byte)TelnetCommands.SE,0x00};
    
                // Fills positions 3 to 6 of the 10-byte array. The two trailing zero bytes (one in
                // the array and one sent next) go out after IAC SE.
                SetNAWSSize(bCmd,x,y);
                SpecialSocketSend(bCmd);
                byte []bCont= new byte[1]{0x00};
                SpecialSocketSend(bCont);
            }            
        }
        /// <summary>
        /// Puts the width and height into a NAWS subnegotiation at 3-4 and 5-6, each as a 16-bit
        /// value, high byte first.
        /// </summary>
        private static void SetNAWSSize(byte[] bCmd,int x,int y)
        {
            // Convert.ToByte throws OverflowException for a width or height of 65536 or more, or a
            // negative one, since x >> 8 then falls outside 0 to 255.
            bCmd[3] = Convert.ToByte(x >> 8);
            bCmd[4] = Convert.ToByte(x & 0xff);
            bCmd[5] = Convert.ToByte(y >> 8);
            bCmd[6] = Convert.ToByte(y & 0xff);
        }
        #region Member

        /// <summary>
        /// A host name or a literal IP address, read by Connect. _iPort is the TCP port it connects
        /// to.
        /// </summary>
        public string _sServerName;
        public int _iPort;
        public string _sPassword;
        /// <summary>
        /// When true, SocketSend also writes each outgoing byte sequence to the screen.
        /// </summary>
        public bool isLocalEcho = false;
        /// <summary>
        /// Set true only after the first receive is started, and set false on every failure path
        /// and in Disconnect.
        /// </summary>
        public bool isConnected=false;
        /// <summary>
        /// Gates the error boxes. Connect turns it on and Disconnect turns it off before closing.
        /// </summary>
        bool isShowMessage=false;

        /// <summary>
        /// bSub holds the option named in the last subnegotiation; ProcessSE compares it with TYPE.
        /// bSubValue holds the byte after it.
        /// </summary>
        byte bSub = 0x00;
        byte bSubValue = 0x00;

        /// <summary>
        /// Undecoded tail bytes from the last text chunk, or null when the chunk ended on a whole
        /// character.
        /// </summary>
        byte[] RestBuff = null;
        Socket sckt;

        /// <summary>
        /// The verb from the last WILL, WONT, DO or DONT, read by OptionsParser when the option
        /// byte arrives.
        /// </summary>
        TelnetCommands tc;
        /// <summary>
        /// Kept between chunks, so a command split across two received chunks resumes in the right
        /// state. Each VT100 instance has its own.
        /// </summary>
        MainParserState mpState = MainParserState.MAIN;

        #endregion
        #region MainMenu

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.TextBox tb;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem menuItem16;
        private System.Windows.Forms.MenuItem menuItem17;
        private System.Windows.Forms.MenuItem menuItem18;
        public string _sUsername;
        /// <summary>
        /// Set by the "Ctl" menu. The next KeyPress is turned into a control code and clears it;
        /// any menuItem4_Click also clears it.
        /// </summary>
        private bool isControl;
        private System.Windows.Forms.MenuItem menuItem21;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem19;
        private System.Windows.Forms.MenuItem menuItem20;
        private System.Windows.Forms.MenuItem menuItem24;
        private System.Windows.Forms.MenuItem menuItem25;
        private System.Windows.Forms.MenuItem menuItem27;
        private System.Windows.Forms.MenuItem menuItem28;
        private System.Windows.Forms.MenuItem menuItem29;
        private System.Windows.Forms.MenuItem menuItem40;
        private System.Windows.Forms.MenuItem menuItem31;
        private System.Windows.Forms.MenuItem menuItem32;
        private System.Windows.Forms.MenuItem menuItem33;
        private System.Windows.Forms.MenuItem menuItem34;
        private System.Windows.Forms.MenuItem menuItem35;
        private System.Windows.Forms.MenuItem menuItem36;
        private System.Windows.Forms.MenuItem menuItem37;
        private System.Windows.Forms.MenuItem menuItem38;
        private System.Windows.Forms.MenuItem menuItem39;
        private System.Windows.Forms.MenuItem menuItem30;
        private System.Windows.Forms.MenuItem menuItem22;
        private System.Windows.Forms.MenuItem menuItem23;
        private System.Windows.Forms.MenuItem menuSlot1;
        private System.Windows.Forms.MenuItem menuSlot2;
        private System.Windows.Forms.MenuItem menuSlot3;
        private System.Windows.Forms.MenuItem menuSlot4;
        private System.Windows.Forms.MenuItem menuSlot5;
        private System.Windows.Forms.MenuItem menuSlot6;
        private System.Windows.Forms.MenuItem menuSlot7;
        private System.Windows.Forms.MenuItem menuSlot8;
        private System.Windows.Forms.MenuItem menuSlot9;
        private System.Windows.Forms.MenuItem menuSlot10;
        #endregion

        /// <summary>
        /// Builds the menus and the two controls. Almost every key item shares menuItem4_Click,
        /// which picks bytes by the item's Text, and all ten Past slots share menuSlot1_Click,
        /// which branches on sender. Renaming an item's Text therefore changes what it sends. tb is
        /// a zero-sized, one-character text box that takes the keyboard; KeyPreview lets the form
        /// see keys first.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItem24 = new System.Windows.Forms.MenuItem();
            this.menuItem25 = new System.Windows.Forms.MenuItem();
            this.menuItem27 = new System.Windows.Forms.MenuItem();
            this.menuItem28 = new System.Windows.Forms.MenuItem();
            this.menuItem29 = new System.Windows.Forms.MenuItem();
            this.menuItem40 = new System.Windows.Forms.MenuItem();
            this.menuItem31 = new System.Windows.Forms.MenuItem();
            this.menuItem32 = new System.Windows.Forms.MenuItem();
            this.menuItem33 = new System.Windows.Forms.MenuItem();
            this.menuItem34 = new System.Windows.Forms.MenuItem();
            this.menuItem35 = new System.Windows.Forms.MenuItem();
            this.menuItem36 = new System.Windows.Forms.MenuItem();
            this.menuItem37 = new System.Windows.Forms.MenuItem();
            this.menuItem38 = new System.Windows.Forms.MenuItem();
            this.menuItem39 = new System.Windows.Forms.MenuItem();
            this.menuItem30 = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.menuSlot1 = new System.Windows.Forms.MenuItem();
            this.menuSlot2 = new System.Windows.Forms.MenuItem();
            this.menuSlot3 = new System.Windows.Forms.MenuItem();
            this.menuSlot4 = new System.Windows.Forms.MenuItem();
            this.menuSlot5 = new System.Windows.Forms.MenuItem();
            this.menuSlot6 = new System.Windows.Forms.MenuItem();
            this.menuSlot7 = new System.Windows.Forms.MenuItem();
            this.menuSlot8 = new System.Windows.Forms.MenuItem();
            this.menuSlot9 = new System.Windows.Forms.MenuItem();
            this.menuSlot10 = new System.Windows.Forms.MenuItem();
            this.tb = new System.Windows.Forms.TextBox();
            this.terminal1 = new belmeVik.Terminal();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Exit";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.MenuItems.Add(this.menuItem5);
            this.menuItem2.MenuItems.Add(this.menuItem8);
            this.menuItem2.MenuItems.Add(this.menuItem21);
            this.menuItem2.MenuItems.Add(this.menuItem22);
            this.menuItem2.MenuItems.Add(this.menuItem23);
           
            this.menuItem2.Text = "Menu";
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Ctl";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Tab";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "Esc";
            this.menuItem5.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.MenuItems.Add(this.menuItem9);
            this.menuItem8.MenuItems.Add(this.menuItem10);
            this.menuItem8.MenuItems.Add(this.menuItem11);
            this.menuItem8.MenuItems.Add(this.menuItem12);
            this.menuItem8.MenuItems.Add(this.menuItem13);
            this.menuItem8.MenuItems.Add(this.menuItem14);
            this.menuItem8.MenuItems.Add(this.menuItem15);
            this.menuItem8.MenuItems.Add(this.menuItem16);
            this.menuItem8.MenuItems.Add(this.menuItem17);
            this.menuItem8.MenuItems.Add(this.menuItem18);
            this.menuItem8.Text = "Fx button";
            // 
            // menuItem9
            // 
            this.menuItem9.Text = "F1";
            this.menuItem9.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Text = "F2";
            this.menuItem10.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Text = "F3";
            this.menuItem11.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Text = "F4";
            this.menuItem12.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Text = "F5";
            this.menuItem13.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Text = "F6";
            this.menuItem14.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Text = "F7";
            this.menuItem15.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem16
            // 
            this.menuItem16.Text = "F8";
            this.menuItem16.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem17
            // 
            this.menuItem17.Text = "F9";
            this.menuItem17.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.Text = "F10";
            this.menuItem18.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem21
            // 
            this.menuItem21.MenuItems.Add(this.menuItem6);
            this.menuItem21.MenuItems.Add(this.menuItem7);
            this.menuItem21.MenuItems.Add(this.menuItem19);
            this.menuItem21.MenuItems.Add(this.menuItem20);
            this.menuItem21.MenuItems.Add(this.menuItem24);
            this.menuItem21.MenuItems.Add(this.menuItem40);
            this.menuItem21.Text = "Others";
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "PageUp";
            this.menuItem6.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "PageDown";
            this.menuItem7.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem19
            // 
            this.menuItem19.Text = "| (pipe)";
            this.menuItem19.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem20
            // 
            this.menuItem20.Text = "_ (underscore)";
            this.menuItem20.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem24
            // 
            this.menuItem24.MenuItems.Add(this.menuItem25);
            this.menuItem24.MenuItems.Add(this.menuItem27);
            this.menuItem24.MenuItems.Add(this.menuItem28);
            this.menuItem24.MenuItems.Add(this.menuItem29);
            this.menuItem24.Text = "VT100 Fx";
            // 
            // menuItem25
            // 
            this.menuItem25.Text = "F_1";
            this.menuItem25.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem27
            // 
            this.menuItem27.Text = "F_2";
            this.menuItem27.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem28
            // 
            this.menuItem28.Text = "F_3";
            this.menuItem28.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem29
            // 
            this.menuItem29.Text = "F_4";
            this.menuItem29.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem40
            // 
            this.menuItem40.MenuItems.Add(this.menuItem31);
            this.menuItem40.MenuItems.Add(this.menuItem32);
            this.menuItem40.MenuItems.Add(this.menuItem33);
            this.menuItem40.MenuItems.Add(this.menuItem34);
            this.menuItem40.MenuItems.Add(this.menuItem35);
            this.menuItem40.MenuItems.Add(this.menuItem36);
            this.menuItem40.MenuItems.Add(this.menuItem37);
            this.menuItem40.MenuItems.Add(this.menuItem38);
            this.menuItem40.MenuItems.Add(this.menuItem39);
            this.menuItem40.MenuItems.Add(this.menuItem30);
            this.menuItem40.Text = "VT100 KPx";
            // 
            // menuItem31
            // 
            this.menuItem31.Text = "KP_1";
            this.menuItem31.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem32
            // 
            this.menuItem32.Text = "KP_2";
            this.menuItem32.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem33
            // 
            this.menuItem33.Text = "KP_3";
            this.menuItem33.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem34
            // 
            this.menuItem34.Text = "KP_4";
            this.menuItem34.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem35
            // 
            this.menuItem35.Text = "KP_5";
            this.menuItem35.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem36
            // 
            this.menuItem36.Text = "KP_6";
            this.menuItem36.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem37
            // 
            this.menuItem37.Text = "KP_7";
            this.menuItem37.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem38
            // 
            this.menuItem38.Text = "KP_8";
            this.menuItem38.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem39
            // 
            this.menuItem39.Text = "KP_9";
            this.menuItem39.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem30
            // 
            this.menuItem30.Text = "KP_0";
            this.menuItem30.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem22
            // 
            this.menuItem22.Text = "History...";
            this.menuItem22.Click += new System.EventHandler(this.menuItem22_Click);
            // 
            // menuItem23
            // 
            this.menuItem23.MenuItems.Add(this.menuSlot1);
            this.menuItem23.MenuItems.Add(this.menuSlot2);
            this.menuItem23.MenuItems.Add(this.menuSlot3);
            this.menuItem23.MenuItems.Add(this.menuSlot4);
            this.menuItem23.MenuItems.Add(this.menuSlot5);
            this.menuItem23.MenuItems.Add(this.menuSlot6);
            this.menuItem23.MenuItems.Add(this.menuSlot7);
            this.menuItem23.MenuItems.Add(this.menuSlot8);
            this.menuItem23.MenuItems.Add(this.menuSlot9);
            this.menuItem23.MenuItems.Add(this.menuSlot10);
            this.menuItem23.Text = "Past";
            this.menuItem23.Popup += new System.EventHandler(this.menuItem23_Popup);
            // 
            // menuSlot1
            // 
            this.menuSlot1.Text = "Clip";
            this.menuSlot1.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot2
            // 
            this.menuSlot2.Text = "Clip";
            this.menuSlot2.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot3
            // 
            this.menuSlot3.Text = "Clip";
            this.menuSlot3.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot4
            // 
            this.menuSlot4.Text = "Clip";
            this.menuSlot4.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot5
            // 
            this.menuSlot5.Text = "Clip";
            this.menuSlot5.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot6
            // 
            this.menuSlot6.Text = "Clip";
            this.menuSlot6.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot7
            // 
            this.menuSlot7.Text = "Clip";
            this.menuSlot7.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot8
            // 
            this.menuSlot8.Text = "Clip";
            this.menuSlot8.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot9
            // 
            this.menuSlot9.Text = "Clip";
            this.menuSlot9.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // menuSlot10
            // 
            this.menuSlot10.Text = "Clip";
            this.menuSlot10.Click += new System.EventHandler(this.menuSlot1_Click);
            // 
            // tb
            //             
            this.tb.AcceptsReturn = true;
            this.tb.AcceptsTab = true;
            this.tb.BackColor = System.Drawing.Color.Black;
            this.tb.Font = new System.Drawing.Font("Courier New", 10F, 
                System.Drawing.FontStyle.Bold);
            this.tb.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
            this.tb.Location = new System.Drawing.Point(0, 0);
            this.tb.MaxLength = 1;
            this.tb.Name = "tb";
            this.tb.Size = new System.Drawing.Size(0, 0);
            this.tb.TabIndex = 0;
            this.tb.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
            this.tb.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_KeyPress);
            this.tb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_KeyDown);
            // 
            // terminal1
            // 
            this.terminal1.Location = new System.Drawing.Point(0, 0);
            this.terminal1.Name = "terminal1";
            this.terminal1.Size = new System.Drawing.Size(176, 180);
            this.terminal1.TabIndex = 1;           
            this.terminal1.GotFocus += new System.EventHandler(this.terminal1_GotFocus);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(176, 180);
            
            this.Controls.Add(this.tb);
            this.Controls.Add(this.terminal1);            
            
            this.KeyPreview = true;
            
            this.Menu = this.mainMenu1;
            this.Name = "VT100";
            this.Text = "vt100";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Keeps the terminal filling the client area, and only assigns Size when it differs, so no
        /// extra layout pass runs. Nothing happens while terminal1 is still null during
        /// InitializeComponent.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (this.terminal1 != null)
            {
                if (this.terminal1.Size.Width != this.ClientSize.Width || this.terminal1.Size.Height != this.ClientSize.Height)
                {
                    this.terminal1.Size = this.ClientSize;
                }
                base.OnResize(e);
                // Puts the terminal behind tb so the input box stays on top when it is enlarged
                // for IME input.
                this.terminal1.SendToBack();
            }
        }

        /// <summary>
        /// Sends each typed character encoded with enc. In control mode the letter is upper-cased,
        /// and if it is one of @, A–Z, [, \, ], _ or ^, the code 0x40 below it is sent. Marking the
        /// key handled keeps the character out of tb.
        /// </summary>
        private void tb_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            char pressedKey = e.KeyChar;
            byte[] appendage = this.enc.GetBytes(new char[]{e.KeyChar});
            e.Handled = true;
            if ( !this.isControl )            
            {
                this.SocketSend(appendage);
                
            }
            else
            {
                this.isControl = false;
                pressedKey = Char.ToUpper(pressedKey);
                // Example: after "Ctl", typing c becomes C (0x43), and 0x43 - 0x40 = 0x03 is sent.
                // Any character not in the list sends nothing, but control mode is still cleared.
                if ( "@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]_^".IndexOf(pressedKey) >= 0 )   
                {
                    byte code = ASCIIEncoding.ASCII.GetBytes(new char[]{pressedKey})[0];
                    code -= 0x40;
                    this.SocketSend(new byte[] {code});
                }		
            }

            // Shrinks tb back to zero in case an IME key had enlarged it.
            this.tb.Size = new Size(0,0);
        }
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            this.Hide();
        }
        /// <summary>
        /// Arrow keys are sent on key release as three-byte escape sequences, one per direction.
        /// Other keys are left to KeyPress.
        /// </summary>
        private void tb_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {                
                case System.Windows.Forms.Keys.Up:
                    this.SocketSend(new byte[]{0x1b,0x4f,0x41});                                        
                    this.tb.Size = new Size(0,0);
                    break;
                case System.Windows.Forms.Keys.Down:
                    this.SocketSend(new byte[]{0x1b,0x4f,0x42});                                        
                    this.tb.Size = new Size(0,0);
                    break;
                case System.Windows.Forms.Keys.Right:
                    this.SocketSend(new byte[]{0x1b,0x4f,0x43});                                        
                    this.tb.Size = new Size(0,0);
                    break;
                case System.Windows.Forms.Keys.Left:
                    this.SocketSend(new byte[]{0x1b,0x4f,0x44});                                        
                    this.tb.Size = new Size(0,0);
                    break;                
            }
        }
        /// <summary>
        /// Clicking the terminal passes focus to tb, so keystrokes always reach tb's handlers.
        /// </summary>
        private void terminal1_GotFocus(object sender, System.EventArgs e)
        {
            this.tb.Focus();
        }

        /// <summary>
        /// Toggles control mode, so choosing "Ctl" twice cancels it.
        /// </summary>
        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            this.isControl = !this.isControl;
        }
        
        /// <summary>
        /// Maps the clicked item's Text to a byte sequence and sends it through SocketSend. Text
        /// with no case sends an empty array. Any pending control mode is cancelled first.
        /// </summary>
        private void menuItem4_Click(object sender, System.EventArgs e)
        {
            string item = ((MenuItem)sender).Text;
            this.isControl = false;
            byte[] appendix = new byte[0];
            switch ( item )
            {                                                    
                #region editor command
                case "_ (underscore)":
                    appendix = new byte[] {0x5f};
                    break;
                case "| (pipe)":
                    appendix = new byte[] {0x7c};
                    break;
                case "Tab":
                    appendix = new byte[] {0x09};
                    break;
                case "Esc":
                    appendix = new byte[] {0x1b};
                    break;
                case "PageUp": // Back page 
                    appendix = new byte[] {0x1b,0x76};
                    break;
                case "PageDown": // Forward page 
                    appendix = new byte[] {0x16};
                    break;
                case "F1":
                    appendix = new byte[] {0x1b,0x31};
                    break;
                case "F2":
                    appendix = new byte[] {0x1b,0x32};
                    break;
                case "F3":
                    appendix = new byte[] {0x1b,0x33};
                    break;
                case "F4":
                    appendix = new byte[] {0x1b,0x34};
                    break;
                case "F5":
                    appendix = new byte[] {0x1b,0x35};
                    break;
                case "F6":
                    appendix = new byte[] {0x1b,0x36};
                    break;
                case "F7":
                    appendix = new byte[] {0x1b,0x37};
                    break;
                case "F8":
                    appendix = new byte[] {0x1b,0x38};
                    break;
                case "F9":
                    appendix = new byte[] {0x1b,0x39};
                    break;
                case "F10":
                    appendix = new byte[] {0x1b,0x30};
                    break;
                #endregion
                #region VT100 and VT200 comannd mode
                case "F_1":
                    appendix = new byte[] { 0x1B, 0x4F , 0x50 };                    
                    break;
                case "F_2":
                    appendix = new byte[] { 0x1B , 0x4F , 0x51 };                    
                    break;
                case "F_3":
                    appendix = new byte[] { 0x1B , 0x4F , 0x52 };                    
                    break;
                case "F_4":
                    appendix = new byte[] { 0x1B , 0x4F , 0x53 };                    
                    break;
                case "KP_0":
                    appendix = new byte[] { 0x1B , 0x4F , 0x70 };                    
                    break;
                case "KP_1":
                    appendix = new byte[] { 0x1B , 0x4F , 0x71 };                    
                    break;
                case "KP_2":
                    appendix = new byte[] { 0x1B , 0x4F , 0x72 };                    
                    break;
                case "KP_3":
                    appendix = new byte[] { 0x1B , 0x4F , 0x73 };                    
                    break;
                case "KP_4":
                    appendix = new byte[] { 0x1B , 0x4F , 0x74 };                    
                    break;
                case "KP_5":
                    appendix = new byte[] { 0x1B , 0x4F , 0x75 };                    
                    break;
                case "KP_6":
                    appendix = new byte[] { 0x1B , 0x4F , 0x76 };                    
                    break;
                case "KP_7":
                    appendix = new byte[] { 0x1B , 0x4F , 0x77 };                    
                    break;
                case "KP_8":
                    appendix = new byte[] { 0x1B , 0x4F , 0x78 };                    
                    break;
                case "KP_9":
                    appendix = new byte[] { 0x1B , 0x4F , 0x79 };                    
                    break;
                #endregion
                        
                default:
                    break;
            }
            // Goes through SocketSend, so local echo applies here too. None of these sequences
            // starts with CR, so rsend never changes them.
            this.SocketSend(appendix);
        }

        /// <summary>
        /// Key code 229 comes from an IME. tb grows to 20 by 20 so the composition can be seen; any
        /// other key shrinks it back to zero.
        /// </summary>
        private void tb_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyValue==0xe5) // 229 press key on IME
            {                
                this.tb.Size = new Size(20,20);
                return;
            }
            this.tb.Size = new Size(0,0);
        }
        /// <summary>
        /// Sends the text of the chosen Past slot, 1 to 10, encoded with enc. An empty slot sends
        /// nothing.
        /// </summary>
        private void menuSlot1_Click(object sender, System.EventArgs e)
        {
            string s = "";            
            Editor e1 = this.History;
            if (sender == this.menuSlot1)
                s = e1.GetSlot(1);
            if (sender == this.menuSlot2)
                s = e1.GetSlot(2);
            if (sender == this.menuSlot3)
                s = e1.GetSlot(3);
            if (sender == this.menuSlot4)
                s = e1.GetSlot(4);
            if (sender == this.menuSlot5)
                s = e1.GetSlot(5);                
            if (sender == this.menuSlot6)
                s = e1.GetSlot(6);                
            if (sender == this.menuSlot7)
                s = e1.GetSlot(7);                
            if (sender == this.menuSlot8)
                s = e1.GetSlot(8);                
            if (sender == this.menuSlot9)
                s = e1.GetSlot(9);                
            if (sender == this.menuSlot10)
                s = e1.GetSlot(10);                
            if (s!="")
            {
                byte[] send = this.enc.GetBytes(s);
                this.SocketSend(send);
            }
        }

        #region Menu for Recved buffer store
        /// <summary>
        /// rsend picks how SocketSend treats a leading CR: 1 sends LF, 2 sends CR LF, and any other
        /// value sends CR unchanged.
        /// </summary>
        public int rsend;
        public  Editor  History;

        #endregion

        /// <summary>
        /// PrepareView runs before the modal dialog, so the dialog opens with current contents.
        /// </summary>
        private void menuItem22_Click(object sender, System.EventArgs e)
        {
            this.History.PrepareView();
            this.History.ShowDialog();            
        }

        /// <summary>
        /// Refreshes all ten slot captions each time the "Past" menu opens, so they match History
        /// at that moment.
        /// </summary>
        private void menuItem23_Popup(object sender, System.EventArgs e)
        {
            Editor ed = this.History;
            this.menuSlot1.Text = ed.GetSlotCaption(1);
            this.menuSlot2.Text = ed.GetSlotCaption(2);
            this.menuSlot3.Text = ed.GetSlotCaption(3);
            this.menuSlot4.Text = ed.GetSlotCaption(4);
            this.menuSlot5.Text = ed.GetSlotCaption(5);
            this.menuSlot6.Text = ed.GetSlotCaption(6);
            this.menuSlot7.Text = ed.GetSlotCaption(7);
            this.menuSlot8.Text = ed.GetSlotCaption(8);
            this.menuSlot9.Text = ed.GetSlotCaption(9);
            this.menuSlot10.Text = ed.GetSlotCaption(10);
        }
	} 
}
