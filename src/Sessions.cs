/*
 * A dialog that shows the profile names stored as subkeys of belmeVik\Sessions under
 * HKEY_LOCAL_MACHINE in a sorted combo box, and lets the user pick, rename or delete one.
 * Sessions_Load fills the list when the form opens and again after a rename. OK stores the chosen
 * name in sItem, which the caller reads through SessionName once ShowDialog returns OK. Edit
 * copies the profile's values to a subkey under the new name, and Delete removes the subkey and
 * rebuilds the list itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace belmeVik
{
	/// <summary>
	/// Lists the saved profiles: OK returns the selected name, Edit renames a profile and
	/// Delete removes it.
	/// </summary>
	public class Sessions : System.Windows.Forms.Form
	{

		public Sessions()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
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
			this.lbSess = new System.Windows.Forms.ComboBox();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "OK";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuItem3);
			this.menuItem2.MenuItems.Add(this.menuItem4);
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.Text = "Options";
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Cancel";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "Edit";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "Delete";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// lbSess
			// 
			this.lbSess.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.lbSess.Location = new System.Drawing.Point(0,16);
			this.lbSess.Size = new System.Drawing.Size(176,21);
			// 
			// Sessions
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.lbSess);
			this.Menu = this.mainMenu1;
			this.Text = "Sessions";
			this.Resize += new System.EventHandler(this.Sessions_Resize);
			this.Load += new System.EventHandler(this.Sessions_Load);

		}
		#endregion

		/// <summary>
		/// Stays null until OK succeeds, so SessionName is meaningful only after a DialogResult of
		/// OK.
		/// </summary>
		private string sItem;
		private System.Windows.Forms.ComboBox lbSess;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MainMenu mainMenu1;

		public string SessionName
		{
			get
			{
				return sItem;
			}
		}

		private void Sessions_Load(object sender, System.EventArgs e)
		{
			lbSess.Items.Clear();

			// CreateSubKey creates the key when it is absent, so a first run gives an empty list
			// instead of a null key.
			RegistryKey regsubkey=Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions");
			string[] subkeynames = regsubkey.GetSubKeyNames();
			regsubkey.Close();

			Array.Sort(subkeynames);

			for (int i = 0; i < subkeynames.Length; i++)
			{
				lbSess.Items.Add(subkeynames[i]);
			}

			// With no profiles, SelectedIndex stays -1, so OK, Edit and Delete all see a null
			// SelectedItem and warn.
			if(lbSess.Items.Count > 0)
			{
				lbSess.SelectedIndex = 0;
			}
		}

		private void Sessions_Resize(object sender, System.EventArgs e)
		{
			// Keeps the box 6 pixels narrower than the client area and leaves its height
			// unchanged.
			lbSess.Size = new System.Drawing.Size(this.ClientSize.Width - 6,lbSess.Size.Height);
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a form shown with ShowDialog closes it.
			this.DialogResult = DialogResult.Cancel;
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			if (lbSess.SelectedItem == null)
			{
				MessageBox.Show("Session is not selected !","Warning",MessageBoxButtons.OK,MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
				return;
			}
			// sItem is set before DialogResult so that SessionName is ready when ShowDialog
			// returns.
			sItem = lbSess.SelectedItem.ToString();
			this.DialogResult = DialogResult.OK;
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			if (lbSess.SelectedItem == null)
			{
				MessageBox.Show("Session is not selected !","Warning",MessageBoxButtons.OK,MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
				return;
			}
			SessName sn=new SessName();
			string v_SessionName=lbSess.SelectedItem.ToString();
			sn.SessionName=v_SessionName;
			// Only Cancel aborts; any other result goes on to the rename.
			if (sn.ShowDialog()==DialogResult.Cancel)
			{
				sn.Dispose();
				return;
			}
			string s=sn.SessionName;
			sn.Dispose();
			// Renaming onto another profile's name would overwrite that profile. The list holds
			// every saved name, and names are compared without case, as the registry does.
			if (String.Compare(s,v_SessionName,true)!=0 && lbSess.FindStringExact(s)>=0)
			{
				MessageBox.Show("Session "+s+" already exists !","Warning",MessageBoxButtons.OK,MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
				return;
			}

			// The rename is a copy: each of the nine values is read with a default, so a missing
			// one is still written under the new name, e.g. an absent Port becomes "23".
			RegistryKey regsubkey = Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions\\" + v_SessionName);
			string v_servername = (string)regsubkey.GetValue("Servername", "");
			string v_ssh = (string)regsubkey.GetValue("IsSSH", "False");
			string v_sfont = (string)regsubkey.GetValue("ScreenFont", "8");
			string v_username = (string)regsubkey.GetValue("Username", "");
			// The password is decoded here and encoded again when the new key is written.
			string v_password = SessName.DecPass((string)regsubkey.GetValue("Password", ""));
			string v_port = (string)regsubkey.GetValue("Port", "23");			
			string v_CR = (string)regsubkey.GetValue("CR", "0");
			string v_LECHO = (string)regsubkey.GetValue("LocalEcho", "false");			
			string v_ENC = (string)regsubkey.GetValue("Encoding", "0");
			regsubkey.Close();

			regsubkey=Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions");
			// The old key goes before the new one is made, so a change in case alone ends with a
			// single key under the new spelling. DeleteSubKey throws if the key has subkeys of its
			// own.
			regsubkey.DeleteSubKey(v_SessionName);
			regsubkey.Close();

			regsubkey=Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions\\"+s);
			regsubkey.SetValue("Servername",v_servername);
			regsubkey.SetValue("Port",v_port);
			regsubkey.SetValue("IsSSH",v_ssh);
			regsubkey.SetValue("ScreenFont",v_sfont);
			regsubkey.SetValue("Username",v_username);
			regsubkey.SetValue("Password",SessName.EncPass(v_password));
			regsubkey.SetValue("CR",v_CR);
			regsubkey.SetValue("LocalEcho",v_LECHO);
			regsubkey.SetValue("Encoding",v_ENC);		
			regsubkey.Close();

			// Rebuilds the list so the new name appears in sorted order; the selection returns to
			// the first item.
			Sessions_Load(this,null);
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			if (lbSess.SelectedItem == null)
			{
				MessageBox.Show("Session is not selected !","Warning",MessageBoxButtons.OK,MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
				return;
			}
			if (MessageBox.Show("Session "+lbSess.SelectedItem.ToString()+
				" will be deleted !\r\nAre you sure ?","Warning",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)==DialogResult.No) return;
			try
			{
				RegistryKey regsubkey=Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions");
				// DeleteSubKeyTree also removes any subkeys; the list is then rebuilt the same way
				// Sessions_Load does it.
				regsubkey.DeleteSubKeyTree(lbSess.SelectedItem.ToString());
				string[] subkeynames = regsubkey.GetSubKeyNames();
				Array.Sort(subkeynames);
				lbSess.Items.Clear();
				for (int i = 0; i < subkeynames.Length; i++)
				{					
					lbSess.Items.Add(subkeynames[i]);
				}
				if(lbSess.Items.Count > 0)
				{
					lbSess.SelectedIndex = 0;
				}
				regsubkey.Close();
			}
			catch
			{
				// Any exception from the deletion or the rebuild ends here, and the list may keep
				// its old items.
				MessageBox.Show("Your PocketPC don't support this feature.");
			}
		}

	}
}
