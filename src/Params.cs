using System.Collections;

namespace belmeVik
{
	/// <summary>
	/// The numeric parameters of one CSI sequence. Digits build CurrentParam, a ';' starts the
	/// next one, so "ESC [ ; 5 H" has two parameters, 0 and 5, and "ESC [ A" has none.
	/// </summary>
	public class Params
	{
		private ArrayList arParams=new ArrayList();
		private int iCurrent;
		private bool isParam;
		public int CurrentParam
		{
			get
			{
				return iCurrent;
			}
			set
			{
				iCurrent=value;
				isParam=true;
			}
		}
		public void NextParam()
		{
			arParams.Add(iCurrent);
			iCurrent=0;
			isParam=true;
		}
		public void Clear()
		{
			arParams.Clear();
			iCurrent=0;
			isParam=false;
		}
		public int Count
		{
			get
			{
				return arParams.Count+(isParam?1:0);
			}
		}
		public int GetParam(int i)
		{
			if(i<arParams.Count)
				return (int)arParams[i];
			return iCurrent;
		}
	}
}
