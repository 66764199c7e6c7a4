/*
 * Collects the telnet connection settings, and either opens a terminal session with them or saves
 * and loads them as named profiles in the registry. Connect copies every field into one VT100 that
 * is kept across clicks, shows it, resets its screen and then connects. Save... writes the fields
 * as strings under the name given in SessName. Sessions... reads them back, with a default for
 * each missing value. The combo boxes are stored by index, so their item order is part of the
 * stored format.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace belmeVik
{
	/// <summary>
	/// The connection settings: Connect opens the terminal on them, Save... and Sessions... store
	/// and load them as a profile under belmeVik\Sessions.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Windows Forms needs the single-threaded apartment on its UI thread; Run returns once
		/// this form closes.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.tbServer = new System.Windows.Forms.TextBox();
			this.tbPort = new System.Windows.Forms.TextBox();
			this.tbUser = new System.Windows.Forms.TextBox();
			this.tbPass = new System.Windows.Forms.TextBox();
			this.tbFont = new System.Windows.Forms.TextBox();
			this.cbCR = new System.Windows.Forms.ComboBox();
			this.cbEnc = new System.Windows.Forms.ComboBox();
			this.chkEcho = new System.Windows.Forms.CheckBox();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Connect";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuItem3);
			this.menuItem2.MenuItems.Add(this.menuItem4);
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.Text = "Menu";
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Sessions...";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "Save...";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "Exit";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(2, 4);
			this.label1.Size = new System.Drawing.Size(70, 20);
			this.label1.Text = "Server";
			// 
			// tbServer
			// 
			this.tbServer.Location = new System.Drawing.Point(74, 2);
			this.tbServer.Size = new System.Drawing.Size(100, 21);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(2, 28);
			this.label2.Size = new System.Drawing.Size(70, 20);
			this.label2.Text = "Port";
			// 
			// tbPort
			// 
			this.tbPort.Location = new System.Drawing.Point(74, 26);
			this.tbPort.Size = new System.Drawing.Size(100, 21);
			this.tbPort.Text = "23";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(2, 52);
			this.label3.Size = new System.Drawing.Size(70, 20);
			this.label3.Text = "Username";
			// 
			// tbUser
			// 
			this.tbUser.Location = new System.Drawing.Point(74, 50);
			this.tbUser.Size = new System.Drawing.Size(100, 21);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(2, 76);
			this.label4.Size = new System.Drawing.Size(70, 20);
			this.label4.Text = "Password";
			// 
			// tbPass
			// 
			this.tbPass.Location = new System.Drawing.Point(74, 74);
			this.tbPass.PasswordChar = '*';
			this.tbPass.Size = new System.Drawing.Size(100, 21);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(2, 100);
			this.label5.Size = new System.Drawing.Size(70, 20);
			this.label5.Text = "Font size";
			// 
			// tbFont
			// 
			this.tbFont.Location = new System.Drawing.Point(74, 98);
			this.tbFont.Size = new System.Drawing.Size(100, 21);
			this.tbFont.Text = "8";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(2, 124);
			this.label6.Size = new System.Drawing.Size(70, 20);
			this.label6.Text = "Enter sends";
			// 
			// cbCR
			// 
			this.cbCR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCR.Items.Add("CR");
			this.cbCR.Items.Add("LF");
			this.cbCR.Items.Add("CR+LF");
			this.cbCR.Location = new System.Drawing.Point(74, 122);
			this.cbCR.Size = new System.Drawing.Size(100, 21);
			this.cbCR.SelectedIndex = 0;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(2, 148);
			this.label7.Size = new System.Drawing.Size(70, 20);
			this.label7.Text = "Encoding";
			// 
			// cbEnc
			// 
			this.cbEnc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEnc.Items.Add("utf-8");
			this.cbEnc.Items.Add("iso-8859-1");
			this.cbEnc.Location = new System.Drawing.Point(74, 146);
			this.cbEnc.Size = new System.Drawing.Size(100, 21);
			this.cbEnc.SelectedIndex = 0;
			// 
			// chkEcho
			// 
			this.chkEcho.Location = new System.Drawing.Point(2, 172);
			this.chkEcho.Size = new System.Drawing.Size(172, 20);
			this.chkEcho.Text = "Local echo";
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(176, 196);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbServer);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbPort);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tbUser);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.tbPass);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.tbFont);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.cbCR);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.cbEnc);
			this.Controls.Add(this.chkEcho);
			this.Menu = this.mainMenu1;
			this.Text = "belmeVik";

		}
		#endregion

		private VT100 vt;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox tbServer;
		private System.Windows.Forms.TextBox tbPort;
		private System.Windows.Forms.TextBox tbUser;
		private System.Windows.Forms.TextBox tbPass;
		private System.Windows.Forms.TextBox tbFont;
		private System.Windows.Forms.ComboBox cbCR;
		private System.Windows.Forms.ComboBox cbEnc;
		private System.Windows.Forms.CheckBox chkEcho;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MainMenu mainMenu1;

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// The terminal's Exit only hides it, so its socket may still be open here.
			if (vt != null && vt.isConnected)
				vt.Disconnect();
			// A terminal that was closed and disposed is replaced; otherwise the same VT100 is
			// reused, and every setting below is written again on each Connect.
			if (vt == null || vt.IsDisposed)
				vt = new VT100();
			vt._sServerName = tbServer.Text;
			// Convert.ToInt32 throws on a non-numeric port, or on a non-numeric font size further
			// down, before the terminal is shown or connected.
			vt._iPort = Convert.ToInt32(tbPort.Text);
			vt._sUsername = tbUser.Text;
			vt._sPassword = tbPass.Text;
			vt.isLocalEcho = chkEcho.Checked;
			// The index is passed as is: 0 for CR, 1 for LF, 2 for CR+LF, in the order the combo
			// box lists them.
			vt.rsend = cbCR.SelectedIndex;
			// An empty decoder fallback drops an incomplete character at the end of a read, so
			// its bytes wait in VT100's RestBuff for the next one.
			vt.enc = Encoding.GetEncoding(cbEnc.Text, EncoderFallback.ReplacementFallback, new DecoderReplacementFallback(""));
			vt.TerminalControl.FontSize = Convert.ToInt32(tbFont.Text);
			vt.Show();
			// The grid and its colours must exist before data arrives.
			vt.TerminalControl.Reinit();
			vt.TerminalControl.charPanel.Clear();
			vt.Connect();
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			Sessions s = new Sessions();
			if (s.ShowDialog() == DialogResult.OK)
			{
				// CreateSubKey opens the profile's key, or creates an empty one if the name is
				// new, in which case every GetValue falls back to its default.
				RegistryKey regsubkey = Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions\\" + s.SessionName);
				tbServer.Text = (string)regsubkey.GetValue("Servername", "");
				tbFont.Text = (string)regsubkey.GetValue("ScreenFont", "8");
				tbUser.Text = (string)regsubkey.GetValue("Username", "");
				tbPass.Text = SessName.DecPass((string)regsubkey.GetValue("Password", ""));
				tbPort.Text = (string)regsubkey.GetValue("Port", "23");
				// Numbers and the flag are stored as strings, so they are cast to string before
				// conversion; an index outside the list makes SelectedIndex throw.
				cbCR.SelectedIndex = Convert.ToInt32((string)regsubkey.GetValue("CR", "0"));
				chkEcho.Checked = Convert.ToBoolean((string)regsubkey.GetValue("LocalEcho", "false"));
				cbEnc.SelectedIndex = Convert.ToInt32((string)regsubkey.GetValue("Encoding", "0"));
				regsubkey.Close();
			}
			s.Dispose();
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			SessName sn = new SessName();
			// The server name is offered as the default profile name; SessName refuses an empty
			// one.
			sn.SessionName = tbServer.Text;
			if (sn.ShowDialog() == DialogResult.OK)
			{
				RegistryKey regsubkey = Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions\\" + sn.SessionName);
				regsubkey.SetValue("Servername", tbServer.Text);
				regsubkey.SetValue("Port", tbPort.Text);
				regsubkey.SetValue("ScreenFont", tbFont.Text);
				regsubkey.SetValue("Username", tbUser.Text);
				// Stored as Base64 of the UTF-8 bytes, which DecPass reverses when the profile is
				// loaded.
				regsubkey.SetValue("Password", SessName.EncPass(tbPass.Text));
				regsubkey.SetValue("CR", cbCR.SelectedIndex.ToString());
				regsubkey.SetValue("LocalEcho", chkEcho.Checked.ToString());
				regsubkey.SetValue("Encoding", cbEnc.SelectedIndex.ToString());
				regsubkey.Close();
			}
			sn.Dispose();
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			// Closing the main form ends the program, so an open session is disconnected first.
			if (vt != null && vt.isConnected)
				vt.Disconnect();
			this.Close();
		}

	}
}
