using System.Drawing;

namespace belmeVik
{
	/// <summary>
	/// One cell of the screen grid: its character and colours.
	/// </summary>
	public class CharPoint
	{
		public char chr;
		public Color clrFg;
		public Color clrBg;
		public CharPoint(char ch)
		{
			chr=ch;
			clrFg=Terminal.clrFgDef;
			clrBg=Terminal.clrBgDef;
		}
		public CharPoint(char ch,Color fg,Color bg)
		{
			chr=ch;
			clrFg=fg;
			clrBg=bg;
		}
		public void Copy(CharPoint pt)
		{
			chr=pt.chr;
			clrFg=pt.clrFg;
			clrBg=pt.clrBg;
		}
	}
}
