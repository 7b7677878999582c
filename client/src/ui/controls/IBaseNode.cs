using System.Drawing;

namespace client.ui.controls
{		
	/// <summary>
	/// A node with a font color that can be enabled or disabled.
	/// </summary>
	public interface IBaseNode
	{	
		#region Properties

		/// <summary>
		/// Both members are read-write, so implementers must provide a getter and a setter for
		/// each.
		/// </summary>
		Color FontColor
		{
			get;set;
		}

		bool EnabledNode
		{
			get; set;
		}
		#endregion	
	}
}
