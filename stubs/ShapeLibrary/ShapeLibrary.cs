// Stand-in for ShapeLibrary as the About dialog uses it: a container of line shapes that an adapter
// draws on a form.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ShapeLibrary
{
	public abstract class Shape
	{
		public abstract void Draw(Graphics g);
	}

	public class Line : Shape
	{
		public Color Color = SystemColors.ControlText;
		public Point StartPoint;
		public Point EndPoint;

		public override void Draw(Graphics g)
		{
			using (Pen pen = new Pen(Color))
				g.DrawLine(pen, StartPoint, EndPoint);
		}
	}

	public class ShapeCollection
	{
		private ArrayList shapes = new ArrayList();

		public void AddRange(Shape[] items)
		{
			shapes.AddRange(items);
		}

		public IEnumerator GetEnumerator()
		{
			return shapes.GetEnumerator();
		}
	}

	public class ShapeContainer : Component
	{
		private ShapeCollection shapes = new ShapeCollection();

		public ShapeCollection Shapes
		{
			get { return shapes; }
		}
	}

	/// <summary>
	/// Draws a container's shapes each time the form paints.
	/// </summary>
	public class WindowsFormsAdapter
	{
		public void Connect(Control control, ShapeContainer container)
		{
			control.Paint += delegate(object sender, PaintEventArgs e)
			{
				foreach (Shape shape in container.Shapes)
					shape.Draw(e.Graphics);
			};
			control.Invalidate();
		}
	}
}
