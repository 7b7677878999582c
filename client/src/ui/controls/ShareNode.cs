/*
 * A tree node for one service under a member (file share, VPN or game) keeps an id and an enabled
 * flag that drives its icon and colour. Enabled icons sit three slots after the base index passed
 * to the constructor.
 */
namespace client.ui.controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	[Serializable]
	public class ShareNode : TreeNode, IDisposable, IBaseNode
	{
		String id = String.Empty;
		bool enable = false;
		int baseIndex = 0;

		public ShareNode(String text, int unselected, int selected, string id) : base (text, unselected, selected)
		{
			this.id = id;
			this.baseIndex = selected;
		}

		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		void EnableIndex(bool enable)
		{
			if (enable)
			{
				// With a selected index of 4, for example, enabled nodes use image 7 and disabled
				// nodes use image 4.
				base.SelectedImageIndex = baseIndex + 3;
				base.ImageIndex = baseIndex + 3;
			}
			else
			{
				base.SelectedImageIndex = baseIndex;
				base.ImageIndex = baseIndex;
			}
		}

		void EnableText(bool enable)
		{
			if (enable)
			{
				base.ForeColor = SystemColors.ControlText;
			}
			else
			{
				base.ForeColor = Color.LightGray;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region IBaseNode Members

		public Color FontColor
		{
			// While the node is disabled, any new colour is replaced by light grey.
			set { if (this.ForeColor != value) { if (this.enable == false) { ForeColor = Color.LightGray; } else { ForeColor = value; } } }
			get { return ForeColor; }
		}

		public bool EnabledNode
		{
			set
			{
				// The icon changes only on a real change, but the colour is reapplied every time.
				if (enable != value)
				{
					EnableIndex(value);
				}
				EnableText(value);
				enable = value;
			}
			get { return enable; }
		}

		#endregion
	}
}
