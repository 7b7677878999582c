/*
 * Base form for message dialogs that works out how large a text control must be to show multi-line
 * text. It splits the text into lines, measures them with the control's font and counts wrapped
 * lines. It then passes the resulting size to the overridable NewSize hook, which subclasses use
 * to resize themselves.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace utils.controls
{
	public class BaseMsgForm : Form
	{
		/// <summary>
		/// Upper limit in pixels for the measured width. It applies only when the widest line is
		/// wider than the control itself.
		/// </summary>
		private const	int	maxWidthWindow	= 650;
		protected virtual void ResizeTextControl(string text, Control control)
		{
			string[] txtText=GetSubString(text);
			Graphics gf=control.CreateGraphics();
			Size txtSize=new Size(0,0);						
			int nLineCount=txtText.Length;			
			foreach(string subItem in txtText)
			{
				int lenght=Convert.ToInt32(gf.MeasureString(subItem, control.Font).Width);
				if(txtSize.Width<lenght) txtSize.Width=lenght;			
			}
			txtSize.Height=Convert.ToInt32(gf.MeasureString("a", control.Font).Height);
			if(txtSize.Width<=control.Width)txtSize.Width=control.Width;
			else if(txtSize.Width>maxWidthWindow) txtSize.Width=maxWidthWindow;
			int nLineSlineCount=0;
			int nLineCountLarge=0;
			foreach(string subItem in txtText)
			{
				int lenght=Convert.ToInt32(gf.MeasureString(subItem, control.Font).Width);
				if(lenght>txtSize.Width)
				{
					nLineCountLarge++;
					// A line wider than the chosen width counts as its width ratio rounded up. For
					// example, 1400 px at 650 px gives 2.15, so 3 lines; an exact 2.0 gives 2.
					double result=Convert.ToDouble(lenght)/Convert.ToDouble(txtSize.Width);
					if(result>Convert.ToDouble(Convert.ToInt32(result))) nLineSlineCount+=Convert.ToInt32(result)+1;
					else nLineSlineCount+=Convert.ToInt32(result);
				}			
			}
			nLineCount=nLineCount-nLineCountLarge+nLineSlineCount;	
			txtSize.Height=nLineCount*txtSize.Height;
			if(txtSize.Height<=control.Height)txtSize.Height=control.Height;						
			gf.Dispose();					
			ArrayClear(txtText);
			NewSize(txtSize);
		}
		protected virtual void NewSize(Size newSize){}
		#region protected virtual string[] GetSubString(string text) 
		protected virtual string[] GetSubString(string text) 
		{ 
			char[] separator="\n".ToCharArray();
			string [] Ret=text.Split(separator);
			return Ret; 
		}
		#endregion 
		#region protected virtual void ArrayClear(string[] Text)
		protected virtual void ArrayClear(string[] Text)
		{
			for(int item=0; Text.Length>item; item++) Text[item]=null;
			Text=null;
		}
		#endregion
	}
}
