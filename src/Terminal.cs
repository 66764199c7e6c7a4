/*
 * A Windows Forms control that turns a character stream into a coloured screen image. AddBuffer
 * feeds each character to AddChar, a state machine that prints plain text into a CharPanel and
 * collects escape and CSI sequences, whose decimal parameters build up in prm until the final
 * character runs a command. Printed characters also go to the parent's History. Redraw renders
 * dirty rows into the shared bitmap and copies it to the screen, OnPaint repaints from that
 * bitmap, and Reinit rebuilds grid, panel and bitmap after a resize or font change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace belmeVik
{
	public class Terminal : System.Windows.Forms.UserControl
	{
		public delegate void InvalidateDelegate();
		public InvalidateDelegate   invalDelegate;
		/// <summary>
		/// In double mode glyphs are drawn at twice the font size into a bitmap about twice the
		/// client size, which is then shown at half scale.
		/// </summary>
		public static bool	isDouble = false;
		public CharPanel	charPanel;
		public VT100 		curParent;
		public static Color clrBgDef=Color.Black;
		public static Color clrFgDef=Color.LightGray;
		/// <summary>
		/// Colours for the next printed character; static, so shared by every Terminal and
		/// CharPanel, and reset by Clear, ESC c and SGR.
		/// </summary>
		public static Color clrBgCurrent;
		public static Color clrFgCurrent;
		private Params prm=new Params();
		private Font fnt;
		/// <summary>
		/// Off-screen image of the grid, iFntX by iFntY pixels per cell; Redraw writes into it
		/// through gr.
		/// </summary>
		public static Bitmap bmp;
		private Brush brLime=new SolidBrush(Color.Lime);
		private int fontSize=8;
		internal Brush brBlack=new SolidBrush(Color.Black);
		internal Brush brRed=new SolidBrush(Color.Red);
		internal Brush brGreen=new SolidBrush(Color.Green);
		internal Brush brYellow=new SolidBrush(Color.Gold);
		internal Brush brBlue=new SolidBrush(Color.DarkBlue);
		internal Brush brViolet=new SolidBrush(Color.DarkMagenta);
		internal Brush brCyan=new SolidBrush(Color.DarkCyan);
		internal Brush brWhite=new SolidBrush(Color.LightGray);
		internal Brush brDarkGray=new SolidBrush(Color.DarkGray);
		internal Brush brPink=new SolidBrush(Color.OrangeRed);
		internal Brush brLightGreen=new SolidBrush(Color.Lime);
		internal Brush brLightYellow=new SolidBrush(Color.Yellow);
		internal Brush brLightBlue=new SolidBrush(Color.Blue);
		internal Brush brMagenta=new SolidBrush(Color.Magenta);
		internal Brush brLightCyan=new SolidBrush(Color.Cyan);
		internal Brush brLightWhite=new SolidBrush(Color.White);
		private TerminalState ts;
		private Graphics gr;
		public int iFntX;
		public int iFntY;
		public int OffsetX;
		public int OffsetY;
		public Terminal()
		{
			bmp=new Bitmap(100,100);
			InitializeComponent();			

			invalDelegate=new InvalidateDelegate(Inval);
		}
		public void Reinit()
		{
			gr=Graphics.FromImage(bmp);
			if(isDouble)
			{
				fnt=new Font(FontFamily.GenericMonospace,FontSize*2,FontStyle.Regular);
			}
			else
			{
				fnt=new Font("Courier New",FontSize,FontStyle.Regular);
			}
			// The cell size is the measured size of a "W" in the chosen font, truncated to whole
			// pixels.
			SizeF fntSz=gr.MeasureString("W",fnt);
			iFntX=(int)fntSz.Width;
			iFntY=(int)fntSz.Height;
			if(isDouble)
			{
				// With width 240 and a 12-pixel cell this gives (240/12)*2 = 40 columns, a
				// 480-pixel bitmap and OffsetX (240-40*12/2)/2 = 0.
				CharPanel.iSizeX=(this.ClientSize.Width/iFntX)*2;
				CharPanel.iSizeY=(this.ClientSize.Height/iFntY)*2;
				OffsetX=(this.ClientSize.Width-((CharPanel.iSizeX*iFntX)/2))/2;
				OffsetY=(this.ClientSize.Height-((CharPanel.iSizeY*iFntY)/2))/2;
			}
			else
			{
				// Width 246 with 7-pixel cells gives 246/7 = 35 columns and OffsetX (246-245)/2 =
				// 0, centring the leftover pixels.
				CharPanel.iSizeX=this.ClientSize.Width/iFntX;
				CharPanel.iSizeY=this.ClientSize.Height/iFntY;
				OffsetX=(this.ClientSize.Width-(CharPanel.iSizeX*iFntX))/2;
				OffsetY=(this.ClientSize.Height-(CharPanel.iSizeY*iFntY))/2;
			}
			bmp=new Bitmap(iFntX*CharPanel.iSizeX,iFntY*CharPanel.iSizeY);
			gr=Graphics.FromImage(bmp);
			// Built only after the static sizes above are set, since the panel takes its array
			// sizes from them; the old panel's contents are not carried over.
			charPanel= new CharPanel(clrFgCurrent,clrBgCurrent);
		}
		/// <summary>
		/// A new size rebuilds the grid through Reinit and reports the new column and row counts to
		/// the parent; any exception from that report, such as a parent that is not a VT100, is
		/// swallowed. Setting the same size does nothing.
		/// </summary>
		public int FontSize
		{
			get
			{
				return fontSize;
			}
			set
			{
				if(fontSize!=value)
				{
					fontSize=value;
					Reinit();
					try
					{
						((VT100)Parent).NAWS(CharPanel.iSizeX,CharPanel.iSizeY);
					}
					catch{}
				}
			}
		}
		protected override void OnResize(EventArgs e)
		{                
			// Reinit is skipped until the control has a parent, and while the client area is smaller
			// than one glyph (a minimised window), which would give a grid with no rows or columns.
			// The size report is still attempted and falls into the catch if the cast fails.
			if(Parent!=null && this.ClientSize.Width>=iFntX && this.ClientSize.Height>=iFntY)
			{
				Reinit();
			}
			try
			{
				((VT100)Parent).NAWS(CharPanel.iSizeX,CharPanel.iSizeY);
			}
			catch{}
			base.OnResize(e);
		}
		public void AddBuffer(ArrayList ar)
		{
			for(int i=0;i<ar.Count;i++)
			{
				// A failing character is dropped and the rest of the buffer is still processed, so
				// one bad cell index cannot stop the whole update. The parser goes back to plain
				// text, so the characters after a failed sequence are not taken into it.
				try{
					AddChar((char)ar[i]);
				}
				catch{
					ts=TerminalState.REGULAR;
					prm.Clear();
				}
			}
		}
		/// <summary>
		/// CR, LF and the control codes below are handled only in REGULAR state; any other
		/// character there is printed. ESC then '[' or the single code 0x9b enter CSI; inside CSI a
		/// '?' switches to MODE, parsed the same way. ESC '(' and ESC ')' each take exactly one
		/// more character.
		/// </summary>
		public void AddChar(char ch)
		{
			switch(ts)
			{
				case TerminalState.REGULAR:
					if(ch=='\x0d')
					{
						// CR returns to column 0 of the same row and starts a new history line; it
						// does not move down.
						charPanel.SetCurPos(0,charPanel.iCursorY);
						curParent.History.NewLine();
						return;
					}
					if(ch=='\x0a')
					{
						charPanel.LF();
						return;
					}
					switch(ch)
					{
						default:
							if(ch=='\0')
								break;
							if(ch=='\x07') //Bell
								break;
							if(ch=='\t')
							{
								// Tab stops are every 8 columns: column 5 gives 5/8*8+8 = 8,
								// column 8 gives 16. A stop past the grid clamps to the last
								// column, and no cells are written.
								int pos=charPanel.iCursorX/8*8+8;
								if(pos>=CharPanel.iSizeX)
									pos=CharPanel.iSizeX-1;
								charPanel.iCursorX=pos;
								charPanel.isDirtyLine[charPanel.iCursorY]=true;
								break;
							}
							if(ch=='\x0f')
							{//Switch Off Character Set G1
								charPanel.isG1=false;
								break;
							}
							if(ch=='\x0e')
							{//Switch On Character Set G1
								charPanel.isG1=true;
								break;
							}
							if(ch=='\x0c' || ch=='\x0b')
							{
								charPanel.LF();
								break;
							}
							if(ch=='\x1b')
							{//   \[
								ts=TerminalState.ESC;
								break;
							}
							if(ch=='\x9b')
							{//   [
								ts=TerminalState.CSI;
								break;
							}
							if(ch=='\x08') //BackSpace
							{
								charPanel.ProcessBS();
								break;
							}
							// History gets the character as received, before the panel's G1 glyph
							// replacement.
							charPanel.AddChar(ch,clrFgCurrent,clrBgCurrent);
							curParent.History.AddChar(ch);
							break;
					}
					break;
				case TerminalState.ESC:
					ProcessESC(ch);
					break;
				case TerminalState.CSI:
					if(ch=='?')
					{
						ts=TerminalState.MODE;
						break;
					}
					ProcessMode(ch);
					break;
				case TerminalState.G0:
					CommandG0(ch);
					ts=TerminalState.REGULAR;
					break;
				case TerminalState.G1:
					CommandG1(ch);
					ts=TerminalState.REGULAR;
					break;
				case TerminalState.MODE:
					ProcessMode(ch);
					break;
				
			}
		}
		/// <summary>
		/// Digits build the current parameter in decimal, so '1' then '2' gives 12, and ';' moves
		/// on to the next one. Any other character ends the sequence: it runs the command for the
		/// current state, then the parameters are cleared and the parser returns to text.
		/// </summary>
		private void ProcessMode(char ch)
		{
			if(ch>='0' && ch<='9')
			{
				prm.CurrentParam=prm.CurrentParam*10+(ch-'0');
				return;
			}
			if(ch==';')
			{
				prm.NextParam();
				return;
			}
			switch(ts)
			{
				case TerminalState.CSI:
					CommandCSI(ch);
					break;
				case TerminalState.MODE:
					CommandMode(ch);
					break;
			}
			prm.Clear();
			ts=TerminalState.REGULAR;

		}
		private void CommandMode(char ch)
		{
		}
		/// <summary>
		/// Only '0' switches the line-drawing replacement on; 'B' and every other designator switch
		/// it off.
		/// </summary>
		private void CommandG0(char ch)
		{
			switch(ch)
			{
				case '0': //Switch On Character Set G1
					charPanel.isG1=true;
					break;
				case 'B': //Switch Off Character Set G1
					charPanel.isG1=false;
					break;
				default:
					charPanel.isG1=false;
					break;
			}
		}
		private void CommandG1(char ch)
		{
			// Designating a set for G1 does not switch it on; SO (0x0e) does that.
		}

		/// <summary>
		/// Cursor moves treat a missing or zero count as 1. Vertical moves mark both the old and
		/// new row dirty, because Redraw paints the cursor bar into the bitmap and only a redraw of
		/// the old row removes it.
		/// </summary>
		private void CommandCSI(char ch)
		{
			switch(ch)
			{
				case 'A':
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					if(prm.Count==0)
						charPanel.iCursorY--;
					else
						if(prm.GetParam(0)==0)
							charPanel.iCursorY--;
						else
							charPanel.iCursorY-=prm.GetParam(0);
					// Upward moves stop at the region top, downward ones at the region bottom.
					if(charPanel.iCursorY<charPanel.iRegionTop)
						charPanel.iCursorY=charPanel.iRegionTop;
					if(charPanel.iCursorY>=CharPanel.iSizeY)
						charPanel.iCursorY=CharPanel.iSizeY-1;
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					break;
				case 'B':
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					if(prm.Count==0)
						charPanel.iCursorY++;
					else
						if(prm.GetParam(0)==0)
							charPanel.iCursorY++;
						else
							charPanel.iCursorY+=prm.GetParam(0);
					if(charPanel.iCursorY>=charPanel.iRegionBottom)
						charPanel.iCursorY=charPanel.iRegionBottom;
					if(charPanel.iCursorY<0)
						charPanel.iCursorY=0;
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					break;
				case 'C':
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					if(prm.Count==0)
						charPanel.iCursorX++;
					else
						if(prm.GetParam(0)==0)
							charPanel.iCursorX++;
						else
							charPanel.iCursorX+=prm.GetParam(0);
					if(charPanel.iCursorX>=CharPanel.iSizeX)
						charPanel.iCursorX=CharPanel.iSizeX-1;
					if(charPanel.iCursorX<0)
						charPanel.iCursorX=0;
					break;
				case 'D':
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					if(prm.Count==0)
						charPanel.iCursorX--;
					else
						if(prm.GetParam(0)==0)
							charPanel.iCursorX--;
						else
							charPanel.iCursorX-=prm.GetParam(0);
					if(charPanel.iCursorX<0)
						charPanel.iCursorX=0;
					if(charPanel.iCursorX>=CharPanel.iSizeX)
						charPanel.iCursorX=CharPanel.iSizeX-1;
					break;
				case 'H':
				case 'f':
				{
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					if(prm.Count==0)
					{
						charPanel.iCursorX=0;
						charPanel.iCursorY=0;
					}
					else
					{
						// Parameters are 1-based: with 12 and 5 the cursor goes to row 11, column
						// 4. A lone parameter keeps the current column, and results are clamped to
						// the grid, not to the region.
						if(prm.Count>=1)
							charPanel.iCursorY=prm.GetParam(0)-1;
						if(prm.Count>=2)
							charPanel.iCursorX=prm.GetParam(1)-1;
					}
					if(charPanel.iCursorY<0)
						charPanel.iCursorY=0;
					if(charPanel.iCursorY>=CharPanel.iSizeY)
						charPanel.iCursorY=CharPanel.iSizeY-1;
					if(charPanel.iCursorX<0)
						charPanel.iCursorX=0;
					if(charPanel.iCursorX>=CharPanel.iSizeX)
						charPanel.iCursorX=CharPanel.iSizeX-1;
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					break;
				}
				case 'c':
					curParent.SendBytes(new byte[]{0x1b,0x5b,0x3f,0x31,0x3b,0x30,0x63});
					break;
				case 'J': //Erase in Display/ED
					charPanel.isDirty=true;
					// 0 clears from the cursor to the end, 1 from the start through the cursor, 2
					// everything, all in default colours; other values clear nothing but still
					// force a full redraw.
					if(prm.Count==0 || prm.GetParam(0)==0)
					{
						for(int t=charPanel.iCursorX;t<CharPanel.iSizeX;t++)
							charPanel.ClearChar(t,charPanel.iCursorY);
						for(int t=charPanel.iCursorY+1;t<CharPanel.iSizeY;t++)
							for(int i=0;i<CharPanel.iSizeX;i++)
								charPanel.ClearChar(i,t);
					}
					else
						if(prm.GetParam(0)==1)
						{
							for(int t=0;t<charPanel.iCursorY;t++)
								for(int i=0;i<CharPanel.iSizeX;i++)
									charPanel.ClearChar(i,t);
							for(int t=0;t<=charPanel.iCursorX;t++)
								charPanel.ClearChar(t,charPanel.iCursorY);
						}
						else
							if(prm.GetParam(0)==2)
							{
								for(int t=0;t<CharPanel.iSizeY;t++)
									for(int i=0;i<CharPanel.iSizeX;i++)
										charPanel.ClearChar(i,t);
							}
					break;
				case 'K': //Erase in Line/EL
					charPanel.isDirtyLine[charPanel.iCursorY]=true;
					if(prm.Count==0 || prm.GetParam(0)==0)
					{
						for(int i=charPanel.iCursorX;i<CharPanel.iSizeX;i++)
							charPanel.ClearChar(i,charPanel.iCursorY);
					}
					else
						if(prm.GetParam(0)==1)
						{
							for(int i=0;i<=charPanel.iCursorX;i++)
								charPanel.ClearChar(i,charPanel.iCursorY);
						}
						else
							if(prm.GetParam(0)==2)
							{
								for(int i=0;i<CharPanel.iSizeX;i++)
									charPanel.ClearChar(i,charPanel.iCursorY);
							}
					break;
				case 'L': //Insert Ps Lines (default = 1) (IL)
					break;
				case 'M': //Delete Ps Line(s) (default = 1) (DL)
					break;
				case 'm': //Character Attributes (SGR)
					// Only the first three parameters are applied, in order, so a later one
					// overrides an earlier one on the same colour.
					if(prm.Count==0)
					{
						clrBgCurrent=clrBgDef;
						clrFgCurrent=clrFgDef;
					}
					else
					{
						if(prm.Count>0)
							SetColor(prm.GetParam(0));
						if(prm.Count>1)
							SetColor(prm.GetParam(1));
						if(prm.Count>2)
							SetColor(prm.GetParam(2));
					}
					break;
				case 'n': //Device Status Report (DSR)
					break;
				case 'r': //Set Scrolling Region [top;bottom] (default = full size of window) (DECSTBM)
					if(prm.Count==0)
					{
						charPanel.iRegionTop=0;
						charPanel.iRegionBottom=CharPanel.iSizeY-1;
					}
					else
					{
						// Rows are 1-based. A bottom outside the grid becomes the last row, and
						// top not above bottom falls back to the whole screen: 10;5 gives rows 0
						// to the last. The cursor is not moved.
						int top=prm.GetParam(0)-1;
						int bottom=prm.Count>1?prm.GetParam(1)-1:CharPanel.iSizeY-1;
						if(top<0)
							top=0;
						if(bottom<0 || bottom>=CharPanel.iSizeY)
							bottom=CharPanel.iSizeY-1;
						if(top>=bottom)
						{
							top=0;
							bottom=CharPanel.iSizeY-1;
						}
						charPanel.iRegionTop=top;
						charPanel.iRegionBottom=bottom;
					}
					break;
			}
		}
		/// <summary>
		/// Codes 0 to 6 and any unlisted code reset both colours; 7 swaps the pair. The Color
		/// values set here are the keys GetBrush matches, and some are painted in another shade,
		/// such as Yellow as Gold and Blue as DarkBlue.
		/// </summary>
		private void SetColor(int prm)
		{
			switch(prm)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
					clrFgCurrent=clrFgDef;
					clrBgCurrent=clrBgDef;
					break;
				case 7:
				{
					Color t=clrFgCurrent;
					clrFgCurrent=clrBgCurrent;
					clrBgCurrent=t;
					break;
				}
				case 30:
					clrFgCurrent=Color.Black;
					break;
				case 31:
					clrFgCurrent=Color.Red;
					break;
				case 32:
					clrFgCurrent=Color.Green;
					break;
				case 33:
					clrFgCurrent=Color.Yellow;
					break;
				case 34:
					clrFgCurrent=Color.Blue;
					break;
				case 35:
					clrFgCurrent=Color.Violet;
					break;
				case 36:
					clrFgCurrent=Color.Cyan;
					break;
				case 37:
					clrFgCurrent=Color.LightGray;
					break;
				case 40:
					clrBgCurrent=Color.Black;
					break;
				case 41:
					clrBgCurrent=Color.Red;
					break;
				case 42:
					clrBgCurrent=Color.Green;
					break;
				case 43:
					clrBgCurrent=Color.Yellow;
					break;
				case 44:
					clrBgCurrent=Color.Blue;
					break;
				case 45:
					clrBgCurrent=Color.Violet;
					break;
				case 46:
					clrBgCurrent=Color.Cyan;
					break;
				case 47:
					clrBgCurrent=Color.LightGray;
					break;
				case 90:
					clrFgCurrent=Color.DarkGray;
					break;
				case 91:
					clrFgCurrent=Color.Pink;
					break;
				case 92:
					clrFgCurrent=Color.LightGreen;
					break;
				case 93:
					clrFgCurrent=Color.LightYellow;
					break;
				case 94:
					clrFgCurrent=Color.LightBlue;
					break;
				case 95:
					clrFgCurrent=Color.Magenta;
					break;
				case 96:
					clrFgCurrent=Color.LightCyan;
					break;
				case 97:
					clrFgCurrent=Color.White;
					break;
				case 100:
					clrBgCurrent=Color.DarkGray;
					break;
				case 101:
					clrBgCurrent=Color.Pink;
					break;
				case 102:
					clrBgCurrent=Color.LightGreen;
					break;
				case 103:
					clrBgCurrent=Color.LightYellow;
					break;
				case 104:
					clrBgCurrent=Color.LightBlue;
					break;
				case 105:
					clrBgCurrent=Color.Magenta;
					break;
				case 106:
					clrBgCurrent=Color.LightCyan;
					break;
				case 107:
					clrBgCurrent=Color.White;
					break;
				default:
					clrFgCurrent=clrFgDef;
					clrBgCurrent=clrBgDef;
					break;
			}
		}
		/// <summary>
		/// Only '[', '(' and ')' keep the parser inside a sequence; every other character returns
		/// it to text, and those with no action are simply dropped.
		/// </summary>
		private void ProcessESC(char ch)
		{
			switch(ch)
			{
				case '[':
					ts=TerminalState.CSI;
					break;
				case '(':
					ts=TerminalState.G0;
					break;
				case ')':
					ts=TerminalState.G1;
					break;
				case '7': //Save cursor
					ts=TerminalState.REGULAR;
					break;
				case '8': //Restore cursor
					ts=TerminalState.REGULAR;
					break;
				// Goes through SetCurPos, so on the region bottom the region scrolls up instead.
				case 'D': //Line Down/LF
					charPanel.isDirty=true;
					charPanel.iCursorY++;
					charPanel.SetCurPos(charPanel.iCursorX,charPanel.iCursorY);
					ts=TerminalState.REGULAR;
					break;
				case 'E': //New Line
					ts=TerminalState.REGULAR;
					break;
				// On the region top this scrolls the region down.
				case 'M': //Line Up
					charPanel.isDirty=true;
					charPanel.iCursorY--;
					charPanel.SetCurPos(charPanel.iCursorX,charPanel.iCursorY);
					ts=TerminalState.REGULAR;
					break;
				case 'H': // Tab Set
					// Tab stops stay at every 8 columns, so a tab set is read and ignored.
					ts=TerminalState.REGULAR;
					break;
				case 'I': // Reverse LF
					ts=TerminalState.REGULAR;
					break;
				case '>':
					ts=TerminalState.REGULAR;
					break;
				// Full reset of grid, colours, cursor and region; the G1 flag keeps its value.
				case 'c':
					charPanel.isDirty=true;
					for(int i=0;i<CharPanel.iSizeY;i++)
						for(int j=0;j<CharPanel.iSizeX;j++)
							charPanel.ClearChar(j,i);
					clrBgCurrent=clrBgDef;
					clrFgCurrent=clrFgDef;
					charPanel.iCursorX=0;
					charPanel.iCursorY=0;
					charPanel.iRegionBottom=CharPanel.iSizeY-1;
					charPanel.iRegionTop=0;
					ts=TerminalState.REGULAR;
					break;
				default:
					ts=TerminalState.REGULAR;
					break;

			}
		}
		public void Inval()
		{
			this.Invalidate();
		}
		/// <summary>
		/// Redraws every row when isDirty is set, otherwise only flagged rows. Each row is split
		/// into runs of cells with equal foreground and background, and each run costs one fill and
		/// one DrawString.
		/// </summary>
		public void Redraw()
		{
			for(int y=0;y<CharPanel.iSizeY;y++)
				if(charPanel.isDirty || charPanel.isDirtyLine[y])
				{
					int i=0;
					Color clrBg=charPanel.Matrix[i,y].clrBg;
					Color clrFg=charPanel.Matrix[i,y].clrFg;
					int iFrom=0;
					int iLen=0;
					string chrs="";
					while(i<CharPanel.iSizeX)
					{
						if(charPanel.Matrix[i,y].clrBg==clrBg && charPanel.Matrix[i,y].clrFg==clrFg)
						{
							chrs+=charPanel.Matrix[i,y].chr;
							i++;
							iLen++;
						}
						else
						{
							gr.FillRectangle(GetBrush(clrBg),iFrom*iFntX,y*iFntY,((iLen+1)*iFntX),iFntY);
							gr.DrawString(chrs,fnt,GetBrush(clrFg),iFrom*iFntX,y*iFntY);
							chrs=charPanel.Matrix[i,y].chr.ToString();
							iFrom=i;
							iLen=0;
							clrBg=charPanel.Matrix[i,y].clrBg;
							clrFg=charPanel.Matrix[i,y].clrFg;
							i++;
						}
					}
					// The last run is drawn here, since the loop only draws a run when the colours
					// change.
					if(chrs!=String.Empty)
					{
						gr.FillRectangle(GetBrush(clrBg),iFrom*iFntX,y*iFntY,(chrs.Length*iFntX),iFntY);
						gr.DrawString(chrs,fnt,GetBrush(clrFg),iFrom*iFntX,y*iFntY);
					}
				}
			// The cursor is a 2-pixel lime bar on the bottom of its cell, painted into the bitmap,
			// so it stays until its row is redrawn.
			gr.FillRectangle(brLime,charPanel.iCursorX*iFntX,charPanel.iCursorY*iFntY+(iFntY-2),iFntX,2);
			Graphics g=CreateGraphics();
			if(isDouble)
			{
				g.DrawImage(bmp,new Rectangle(OffsetX,OffsetY,bmp.Width/2,bmp.Height/2),
					new Rectangle(0,0,bmp.Width,bmp.Height),GraphicsUnit.Pixel);
			}
			else
			{
				g.DrawImage(bmp,OffsetX,OffsetY);
			}
			g.Dispose();
			// Flags are reset so the next call draws only rows changed after this one.
			charPanel.ClearDirty();
		}
		/// <summary>
		/// Repaints from the bitmap without redrawing cells: the four margins around the grid are
		/// filled black and the image is copied in at the offsets, halved in double mode.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g=pe.Graphics;
			if(isDouble)
			{
				g.FillRectangle(brBlack,0,0,Size.Width,OffsetY);
				g.FillRectangle(brBlack,0,OffsetY+(bmp.Height/2),Size.Width,Size.Height-(bmp.Height/2+OffsetY));
				g.FillRectangle(brBlack,0,0,OffsetX,Size.Height);
				g.FillRectangle(brBlack,OffsetX+(bmp.Width/2),0,Size.Width-(OffsetX+bmp.Width/2),Size.Height);
				g.DrawImage(bmp,new Rectangle(OffsetX,OffsetY,bmp.Width/2,bmp.Height/2),
					new Rectangle(0,0,bmp.Width,bmp.Height),GraphicsUnit.Pixel);
			}
			else
			{
				g.FillRectangle(brBlack,0,0,Size.Width,OffsetY);
				g.FillRectangle(brBlack,0,OffsetY+bmp.Height,Size.Width,Size.Height-(bmp.Height+OffsetY));
				g.FillRectangle(brBlack,0,0,OffsetX,Size.Height);
				g.FillRectangle(brBlack,OffsetX+bmp.Width,0,Size.Width-(OffsetX+bmp.Width),Size.Height);
				g.DrawImage(bmp,OffsetX,OffsetY);
			}
		}
		/// <summary>
		/// Matches by Color equality against the values SetColor and the defaults use.
		/// </summary>
		private Brush GetBrush(Color clr)
		{
			// Colours not listed below are drawn in black.
			Brush brush=brBlack;
			if(clr==Color.Red)
				brush=brRed;
			else
				if(clr==Color.Green)
					brush=brGreen;
				else
					if(clr==Color.Yellow)
						brush=brYellow;
					else
						if(clr==Color.Blue)
							brush=brBlue;
						else
							if(clr==Color.Violet)
								brush=brViolet;
							else
								if(clr==Color.Cyan)
									brush=brCyan;
								else
									if(clr==Color.LightGray)
										brush=brWhite;
									else
										if(clr==Color.DarkGray)
											brush=brDarkGray;
										else
											if(clr==Color.Pink)
												brush=brPink;
											else
												if(clr==Color.LightGreen)
													brush=brLightGreen;
												else
													if(clr==Color.LightYellow)
														brush=brLightYellow;
													else
														if(clr==Color.LightBlue)
															brush=brLightBlue;
														else
															if(clr==Color.Magenta)
																brush=brMagenta;
															else
																if(clr==Color.LightCyan)
																	brush=brLightCyan;
																else
																	if(clr==Color.White)
																		brush=brLightWhite;
			return brush;
		}
		/// <summary>
		/// Left empty; OnPaint covers the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		private void InitializeComponent()
		{
			// 
			// Terminal
			// 
			this.Size = new System.Drawing.Size(246, 249);
		}

	}
}
