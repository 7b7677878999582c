using System.Windows.Forms;

namespace client.ui.controls
{
	/// <summary>
	/// MenuItem 的扩展
	/// </summary>
	public class MenuItemExt : MenuItem
	{
		#region 属性 Tag
		/// <summary>
		/// Tag 属性
		/// </summary>
		public object Tag
		{
			get {return tag;}
			set {tag = value;}
		}
		/// <summary>
		/// Starts null, so an entry given no object reads back null.
		/// </summary>
		private object tag = null;
		#endregion
	}
}
