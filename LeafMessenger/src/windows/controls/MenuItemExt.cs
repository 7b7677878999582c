/*
 * Gives menu items a settable object Tag, kept in its own field and hiding any inherited Tag.
 */
using System.Windows.Forms;

namespace LeafMessenger.windows.controls
{
	public class MenuItemExt : MenuItem
	{
		#region Tag

		private object tag = null;

		public new object Tag
		{
			set{tag = value;}
			get{return tag;}
		}
		#endregion // Tag
	}
}
