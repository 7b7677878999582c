// Stand-in for the vbAccelerator PanelExt control (the ExplorerBar stand-in is in acclExplorerBar.cs): a Panel that draws a one-pixel border line when
// PanelType is Line, with only the members LeafMessenger's MessengerForm sets.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace vbAccelerator.Components.Controls
{
	public enum PanelType
	{
		None,
		Line
	}

	public class PanelExt : Panel
	{
		private Color lineColorStart = SystemColors.ControlDark;
		private Color lineColorStop = SystemColors.ControlDark;
		private PanelType panelType = PanelType.None;

		public PanelExt()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			DockPadding.All = 1;
		}

		public Color LineColorStart
		{
			get { return lineColorStart; }
			set { lineColorStart = value; Invalidate(); }
		}

		public Color LineColorStop
		{
			get { return lineColorStop; }
			set { lineColorStop = value; Invalidate(); }
		}

		public PanelType PanelType
		{
			get { return panelType; }
			set { panelType = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (panelType != PanelType.Line || Width < 2 || Height < 2)
				return;
			Rectangle rc = new Rectangle(0, 0, Width - 1, Height - 1);
			using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), lineColorStart, lineColorStop, LinearGradientMode.Vertical))
			using (Pen pen = new Pen(brush))
				e.Graphics.DrawRectangle(pen, rc);
		}
	}
}
