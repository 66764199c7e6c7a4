using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace belmeVik
{
	/// <summary>
	/// Asks the name of a profile. EncPass and DecPass give the form in which a profile's
	/// password is stored.
	/// </summary>
	public class SessName : System.Windows.Forms.Form
	{

		public SessName()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.tbName = new System.Windows.Forms.TextBox();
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
			this.menuItem2.Text = "Cancel";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(0,16);
			this.tbName.Size = new System.Drawing.Size(176,21);
			// 
			// SessName
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.tbName);
			this.Menu = this.mainMenu1;
			this.Text = "Session name";

		}
		#endregion

		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MainMenu mainMenu1;

		public string SessionName
		{
			get
			{
				return tbName.Text;
			}
			set
			{
				tbName.Text=value;
			}
		}

		public static string EncPass(string pass)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(pass));
		}

		public static string DecPass(string pass)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(pass));
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			if (tbName.Text == "")
			{
				MessageBox.Show("Session name is empty !","Warning",MessageBoxButtons.OK,MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

	}
}
