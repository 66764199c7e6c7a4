/*
 * Holds the text grid of a terminal: each cell keeps a character and its colours, with a cursor
 * and an inclusive scrolling region of rows. Writes and cursor moves set a whole-grid dirty flag
 * or per-row flags, which the drawing code reads and resets through ClearDirty. Moving past the
 * region edge scrolls only the rows inside it.
 */
using System.Drawing;

namespace belmeVik
{
	public class CharPanel
	{
		/// <summary>
		/// Shared by every panel; a panel sizes Matrix and isDirtyLine from these when it is built,
		/// so they must be set first.
		/// </summary>
		public static int iSizeX=48;
		public static int iSizeY=32;
		public int iCursorX;
		public int iCursorY;
		/// <summary>
		/// Indexed as [column,row].
		/// </summary>
		public CharPoint[,] Matrix=new CharPoint[iSizeX,iSizeY];
		public bool isDirty=true;
		public bool[] isDirtyLine=new bool[iSizeY];
		public int iRegionTop;
		public int iRegionBottom=iSizeY-1;
		public bool isG1;
		public CharPanel()
		{
			for(int i=0;i<iSizeX;i++)
				for(int j=0;j<iSizeY;j++)
					Matrix[i,j]=new CharPoint(' ');
			for(int i=0;i<iSizeY;i++)
				isDirtyLine[i]=true;
			iRegionTop=0;
			iRegionBottom=iSizeY-1;
			iCursorX=0;
			iCursorY=0;
		}
		public CharPanel(Color fg,Color bg)
		{
			for(int i=0;i<iSizeX;i++)
				for(int j=0;j<iSizeY;j++)
					Matrix[i,j]=new CharPoint(' ',fg,bg);
			for(int i=0;i<iSizeY;i++)
				isDirtyLine[i]=true;
			iRegionTop=0;
			iRegionBottom=iSizeY-1;
			iCursorX=0;
			iCursorY=0;
		}
		public void AddChar(char chr,Color fg,Color bg)
		{
			// Wrapping is deferred: with 48 columns, a character at column 47 leaves the cursor at
			// 48, and only the next character goes through LF to column 0.
			if(iCursorX>=iSizeX)
			{
				isDirty=true;
				LF();
				iCursorX=0;
			}
			if(isG1)
			{
				switch(chr)
				{
					case '\x71': chr='─';break;
					case '\x78': chr='│';break;
					case '\x6c': chr='┌';break;
					case '\x6b': chr='┐';break;
					case '\x74': chr='├';break;
					case '\x75': chr='┤';break;
					case '\x6d': chr='└';break;
					case '\x6a': chr='┘';break;
					case '\x61': chr='░';break;
					case '\x77': chr='┬';break;
					case '\x76': chr='┴';break;
					case '\x6e':
					case '\x6f': 
					case '\x70': 
					case '\x72': 
					case '\x73': break;
				}
			}
			// A cursor outside the grid makes the first write throw; the catch drops the character
			// without moving the cursor.
			try
			{
				Matrix[iCursorX,iCursorY].chr=chr;
				Matrix[iCursorX,iCursorY].clrBg=bg;
				Matrix[iCursorX,iCursorY].clrFg=fg;
				isDirtyLine[iCursorY]=true;
				iCursorX++;
			}catch{}

		}
		public void Reset(Color fg,Color bg)
		{
			// Clears from the cursor to the end of the screen: the cursor row from the cursor column
			// onward, and every row below it whole.
			for(int i=iCursorY;i<iSizeY;i++)
				for(int j=(i==iCursorY?iCursorX:0);j<iSizeX;j++)
				{
					Matrix[j,i].chr=' ';
					Matrix[j,i].clrBg=bg;
					Matrix[j,i].clrFg=fg;
				}
			isDirty=true;
		}
		public void Clear()
		{
			for(int i=0;i<iSizeY;i++)
				for(int j=0;j<iSizeX;j++)
				{
					Matrix[j,i].chr=' ';
					Matrix[j,i].clrBg=Terminal.clrBgDef;
					Matrix[j,i].clrFg=Terminal.clrFgDef;
				}
			iRegionTop=0;
			iRegionBottom=iSizeY-1;
			iCursorX=0;
			iCursorY=0;
			Terminal.clrBgCurrent=Terminal.clrBgDef;
			Terminal.clrFgCurrent=Terminal.clrFgDef;
			isDirty=true;
		}
		public void ProcessBS()
		{
			if(iCursorX>0)
			{
				isDirtyLine[iCursorY]=true;
				iCursorX--;
			}
		}
		public void ClearDirty()
		{
			isDirty=false;
			for(int y=0;y<iSizeY;y++)
				isDirtyLine[y]=false;
		}
		public void LF()
		{
			isDirty=true;
			iCursorY++;
			SetCurPos(iCursorX,iCursorY);
		}
		/// <summary>
		/// With region 0 to 23 and the cursor on row 23, LF asks for row 24, so LineUp(1) runs and
		/// the cursor stays on row 23. The column is stored unchecked.
		/// </summary>
		public void SetCurPos(int x,int y)
		{
			if(y<iRegionTop)
			{
				LineDown(iRegionTop-y);
				iCursorY=iRegionTop;
				iCursorX=x;
			}
			else
				if(y>iRegionBottom)
				{
					LineUp(y-iRegionBottom);
					iCursorY=iRegionBottom;
					iCursorX=x;
				}
				else
				{
					iCursorX=x;
					iCursorY=y;
				}
		}
		public void LineUp(int count)
		{
			for(int i=0;i<count;i++)
				LineUp();
		}
		public void LineDown(int count)
		{
			for(int i=0;i<count;i++)
				LineDown();
		}
		/// <summary>
		/// Rows are copied top first, so each is read before it is overwritten; the freed bottom
		/// row takes the default colours.
		/// </summary>
		private void LineUp()
		{
			isDirty=true;
			for(int j=iRegionTop;j<iRegionBottom;j++)
				for(int i=0;i<iSizeX;i++)
				{
					Matrix[i,j].Copy(Matrix[i,j+1]);
				}
			for(int i=0;i<iSizeX;i++)
				ClearChar(i,iRegionBottom);
		}
		public void ClearChar(int x,int y)
		{
			Matrix[x,y].chr=' ';
			Matrix[x,y].clrBg=Terminal.clrBgDef;
			Matrix[x,y].clrFg=Terminal.clrFgDef;
		}
		/// <summary>
		/// Copies run bottom first for the same reason.
		/// </summary>
		private void LineDown()
		{
			isDirty=true;
			for(int j=iRegionBottom-1;j>=iRegionTop;j--)
				for(int i=0;i<iSizeX;i++)
				{
					Matrix[i,j+1].Copy(Matrix[i,j]);
				}
			for(int i=0;i<iSizeX;i++)
				ClearChar(i,iRegionTop);
		}
	}
}
