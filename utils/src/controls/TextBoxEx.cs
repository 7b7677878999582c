/*
 * Text box in which Ctrl+A selects all text before the key goes on to normal dialog-key handling.
 */
using System.Windows.Forms;

namespace utils.controls
{
	public class TextBoxEx : TextBox
	{
		#region protected override bool ProcessDialogKey(Keys keyData)
		protected override bool ProcessDialogKey(Keys keyData)
		{ 			
			if(keyData==(Keys.Control|Keys.A)) base.SelectAll(); 
			return base.ProcessDialogKey (keyData);
		}
		#endregion
	}
}
