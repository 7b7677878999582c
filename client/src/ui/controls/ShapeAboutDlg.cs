/*
 * Draws two horizontal separator lines in the ControlDark system color, at y=18 and y=176, each
 * spanning x=75 to x=344, by adding both to the inherited Shapes collection during construction.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ShapeLibrary;

namespace client.ui.controls
{
	/// <summary>
	/// Represents a container for shapes.
	/// </summary>
	public class ShapeAboutDlg : ShapeLibrary.ShapeContainer
	{
		private ShapeLibrary.Line lineDown;
		private ShapeLibrary.Line lineUp;

		public ShapeAboutDlg()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Shapes Designer Generated Code
		private void InitializeComponent() 
		{
			this.lineDown = new ShapeLibrary.Line();
			this.lineUp = new ShapeLibrary.Line();
			
			// 
			// lineDown
			//			
			this.lineDown.Color = System.Drawing.SystemColors.ControlDark;
			this.lineDown.EndPoint = new System.Drawing.Point(344, 176);
			this.lineDown.StartPoint = new System.Drawing.Point(75, 176);
			
			//
			//lineUp
			//
			this.lineUp.Color = System.Drawing.SystemColors.ControlDark;
			this.lineUp.EndPoint = new System.Drawing.Point(75, 18);
			this.lineUp.StartPoint = new System.Drawing.Point(344, 18);
			
			this.Shapes.AddRange(new ShapeLibrary.Shape[] {this.lineDown, this.lineUp});
		}
		#endregion
	}
}
