using System;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace belmeVik
{
	/// <summary>
	/// Keeps the text the terminal receives and shows it; Copy stores the selected text in paste
	/// slot 1 and moves the older slots down, which the Past menu then sends.
	/// </summary>
	public class Editor : System.Windows.Forms.Form
	{

		public Editor()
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
			this.tbHistory = new System.Windows.Forms.TextBox();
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
			this.menuItem2.Text = "Copy";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// tbHistory
			// 
			this.tbHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbHistory.Multiline = true;
			this.tbHistory.ReadOnly = true;
			this.tbHistory.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbHistory.WordWrap = false;
			// 
			// Editor
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.tbHistory);
			this.Menu = this.mainMenu1;
			this.Text = "History";

		}
		#endregion

		private ArrayList arLines=new ArrayList();
		private StringBuilder sbLine=new StringBuilder();
		private string[] slots=new string[10];
		private System.Windows.Forms.TextBox tbHistory;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MainMenu mainMenu1;

		public void AddChar(char ch)
		{
			sbLine.Append(ch);
		}

		public void NewLine()
		{
			arLines.Add(sbLine.ToString());
			sbLine=new StringBuilder();
		}

		/// <summary>
		/// Fills the box with the finished lines and the one still being received.
		/// </summary>
		public void PrepareView()
		{
			string[] lines=new string[arLines.Count+1];
			arLines.CopyTo(lines);
			lines[arLines.Count]=sbLine.ToString();
			tbHistory.Lines=lines;
		}

		/// <summary>
		/// n is 1 to 10; an empty slot gives "".
		/// </summary>
		public string GetSlot(int n)
		{
			return slots[n-1]==null?"":slots[n-1];
		}

		/// <summary>
		/// The slot's text cut short for a menu, or "Clip" when the slot is empty.
		/// </summary>
		public string GetSlotCaption(int n)
		{
			string s=GetSlot(n);
			if(s=="")
				return "Clip";
			if(s.Length>20)
				return s.Substring(0,20)+"...";
			return s;
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			if (tbHistory.SelectionLength == 0)
			{
				MessageBox.Show("Text is not selected !","Warning",MessageBoxButtons.OK,MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
				return;
			}
			// The tenth slot drops off.
			Array.Copy(slots,0,slots,1,slots.Length-1);
			slots[0]=tbHistory.SelectedText;
		}

	}
}
