// Stand-in for the vbAccelerator ExplorerBar control as MainPanel and SharePanel use it: a
// scrolling panel of bars, each a clickable title over one hosted control that shows while the bar
// is open. A click on a title raises BarClick; a left click also opens or closes the bar.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace vbAccelerator.Components.Controls
{
	public enum ExplorerBarState { Open, Closed }

	public enum ExplorerBarDrawingStyle { Classic, XP, Office2003 }

	public enum ExplorerBarMode { Default, Accordian, NotifyScroll }

	public class ExplorerBarControlHolderItem
	{
		private Control control;

		public Control Control
		{
			get { return control; }
			set { control = value; }
		}
	}

	public class ExplorerBarItemCollection : CollectionBase
	{
		internal ExplorerBar Owner;

		public ExplorerBarControlHolderItem this[int index]
		{
			get { return (ExplorerBarControlHolderItem)List[index]; }
		}

		public int Add(ExplorerBarControlHolderItem item)
		{
			int i = List.Add(item);
			if (Owner.Canvas != null)
				Owner.Canvas.Attach(Owner);
			return i;
		}
	}

	public class ExplorerBar
	{
		private ExplorerBarState state = ExplorerBarState.Open;
		private ExplorerBarItemCollection items = new ExplorerBarItemCollection();
		internal acclExplorerBar Canvas;
		internal Rectangle TitleRect;

		public object Tag;
		public string Text = string.Empty;
		public string ToolTipText = string.Empty;
		public bool IsSpecial;
		public bool Focused;
		public Color BackColor = SystemColors.ControlLight;
		public Color TitleBackColorStart = SystemColors.ActiveCaption;
		public Color TitleBackColorEnd = SystemColors.InactiveCaption;

		public ExplorerBar()
		{
			items.Owner = this;
		}

		public ExplorerBarItemCollection Items
		{
			get { return items; }
		}

		public ExplorerBarState State
		{
			get { return state; }
			set
			{
				state = value;
				if (Canvas != null)
					Canvas.PerformLayout();
			}
		}
	}

	public class ExplorerBarCollection : CollectionBase
	{
		private acclExplorerBar canvas;

		internal ExplorerBarCollection(acclExplorerBar canvas)
		{
			this.canvas = canvas;
		}

		public ExplorerBar this[int index]
		{
			get { return (ExplorerBar)List[index]; }
		}

		public object SyncRoot
		{
			get { return ((ICollection)List).SyncRoot; }
		}

		public int Add(ExplorerBar bar)
		{
			bar.Canvas = canvas;
			int i = List.Add(bar);
			canvas.Attach(bar);
			return i;
		}

		public void Remove(ExplorerBar bar)
		{
			List.Remove(bar);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			ExplorerBar bar = (ExplorerBar)value;
			foreach (ExplorerBarControlHolderItem item in bar.Items)
				if (item.Control != null)
					canvas.Controls.Remove(item.Control);
			bar.Canvas = null;
			canvas.LayOutAfterCallers();
		}

		protected override void OnClearComplete()
		{
			canvas.Controls.Clear();
			canvas.PerformLayout();
		}
	}

	public class ExplorerBarClickEventArgs : EventArgs
	{
		private ExplorerBar bar;
		private MouseButtons button;
		private Point location;

		public ExplorerBarClickEventArgs(ExplorerBar bar, MouseButtons button, Point location)
		{
			this.bar = bar;
			this.button = button;
			this.location = location;
		}

		public ExplorerBar Bar
		{
			get { return bar; }
		}

		public MouseButtons Button
		{
			get { return button; }
		}

		public Point Location
		{
			get { return location; }
		}
	}

	public delegate void ExplorerBarClickEventHandler(object sender, ExplorerBarClickEventArgs args);

	public class acclExplorerBar : Panel
	{
		private const int TITLE_HEIGHT = 24;
		private const int MARGIN = 6;
		private ExplorerBarCollection bars;

		public event ExplorerBarClickEventHandler BarClick;

		/// <summary>
		/// The stub only stores these settings and no layout or paint code reads them, so bars open
		/// without animation and always draw as plain gradient titles, whereas the vbAccelerator
		/// control animates and draws in the chosen style.
		/// </summary>
		public bool AnimateStateChanges;
		public ExplorerBarDrawingStyle DrawingStyle;
		public ExplorerBarMode Mode;
		public ImageList ImageList;
		public ImageList TitleImageList;
		public ToolTip ToolTip;
		public bool Redraw = true;
		public bool ShowFocusRect;
		public Color BackColorStart = SystemColors.Control;
		public Color BackColorEnd = SystemColors.ControlLight;

		public acclExplorerBar()
		{
			bars = new ExplorerBarCollection(this);
			AutoScroll = true;
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public ExplorerBarCollection Bars
		{
			get { return bars; }
		}

		internal void Attach(ExplorerBar bar)
		{
			foreach (ExplorerBarControlHolderItem item in bar.Items)
				if (item.Control != null && !Controls.Contains(item.Control))
					Controls.Add(item.Control);
			LayOutAfterCallers();
		}

		/// <summary>
		/// Callers add and remove bars inside SuspendLayout/ResumeLayout(false), which drops the
		/// layout asked for then, so it is asked for again once they are done.
		/// </summary>
		internal void LayOutAfterCallers()
		{
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(PerformLayout));
			else
				PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// With no bars left, the last one's title is still painted until the canvas is redrawn.
			Invalidate();
			if (bars == null || bars.Count == 0)
				return;
			int y = MARGIN + AutoScrollPosition.Y;
			int width = ClientSize.Width - 2 * MARGIN;
			foreach (ExplorerBar bar in bars)
			{
				bar.TitleRect = new Rectangle(MARGIN, y, width, TITLE_HEIGHT);
				y += TITLE_HEIGHT;
				foreach (ExplorerBarControlHolderItem item in bar.Items)
				{
					if (item.Control == null)
						continue;
					item.Control.Visible = bar.State == ExplorerBarState.Open;
					if (bar.State == ExplorerBarState.Open)
					{
						item.Control.SetBounds(MARGIN, y, width, Math.Max(item.Control.Height, 60));
						y += item.Control.Height;
					}
				}
				y += MARGIN;
			}
			AutoScrollMinSize = new Size(0, y - AutoScrollPosition.Y);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (bars == null)
				return;
			foreach (ExplorerBar bar in bars)
			{
				if (bar.TitleRect.Width <= 0)
					continue;
				using (LinearGradientBrush brush = new LinearGradientBrush(bar.TitleRect, bar.TitleBackColorStart, bar.TitleBackColorEnd, LinearGradientMode.Horizontal))
					e.Graphics.FillRectangle(brush, bar.TitleRect);
				string mark = bar.State == ExplorerBarState.Open ? "-" : "+";
				TextRenderer.DrawText(e.Graphics, bar.Text + "  " + mark, Font, bar.TitleRect, SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			foreach (ExplorerBar bar in bars)
				if (bar.TitleRect.Contains(e.Location))
				{
					if (e.Button == MouseButtons.Left)
						bar.State = bar.State == ExplorerBarState.Open ? ExplorerBarState.Closed : ExplorerBarState.Open;
					ExplorerBarClickEventHandler handler = BarClick;
					if (handler != null)
						handler(this, new ExplorerBarClickEventArgs(bar, e.Button, e.Location));
					return;
				}
		}
	}
}
