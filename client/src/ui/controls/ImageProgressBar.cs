/*
 * Shows a row of equally sized images above a message label. While the control runs, a timer
 * lights the images one at a time and then turns them off in the same order, giving a flashing
 * progress effect. AppendImage checks each ProgressBarImage, stores it with a PictureBox at the
 * same index in two parallel lists, and then recomputes the layout. Start and Stop switch the
 * timer, and Stop returns every image to its disabled bitmap. ProgressBarImage pairs an enabled
 * and a disabled bitmap of equal size and owns both.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace client.ui.controls 
{
	public class ImageProgressBar : Panel
	{
		//Constants
		const int kHorizontalPad = 30;
        const int kVerticalPad = 15;

		//Data
		ArrayList imageList;
        /// <summary>
        /// Parallel to imageList: the box at index i shows one of the two bitmaps of the image at
        /// index i.
        /// </summary>
        ArrayList pboxList;
        Label		lblMessage;
		Timer		flashTimer;
		/// <summary>
		/// Index of the next image to toggle; it goes back to 0 after the last image.
		/// </summary>
		int			tickIndex;
		bool		running = false;

		//Methods
		public ImageProgressBar()
		{
			Initialize();
		}					
				
		/// <summary>
		/// Only the timer is disposed here. The picture boxes and label go with the panel's child
		/// controls, and this control does not dispose the ProgressBarImage bitmaps.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				flashTimer.Dispose();
			base.Dispose(disposing);
		}						
		
		private void Initialize()
		{
			imageList = new ArrayList();
            pboxList = new ArrayList();
			
			Name = "ImageProgressBar";
			Size = new Size(275,100);
			TabStop = false;
			BackColor = Color.Transparent;

			lblMessage = new Label();
			lblMessage.Name = "Message";
			// These sizes come from the 275x100 default; UpdateLayout replaces them once an image
			// is appended.
			lblMessage.Size = new Size(Width - 10, 23);
			lblMessage.Location = new Point(5, Height - lblMessage.Height - 1);
			lblMessage.Font = new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
			lblMessage.TextAlign = ContentAlignment.MiddleCenter;
			lblMessage.TabStop = false;
            lblMessage.Text = "";
			Controls.Add(lblMessage);
			
			flashTimer = new Timer();
			// Each tick toggles one image, so with 3 images lighting them all takes 900 ms and a
			// full on-and-off cycle takes 1800 ms.
			flashTimer.Interval = 300;
			flashTimer.Tick += new EventHandler(flashTimer_Tick);

			tickIndex = 0;
		}
		
		public string Message
		{
			get { return lblMessage.Text; }
			set { lblMessage.Text = value; }
		}
		
		public void AppendImage(ProgressBarImage image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image", "You must specify a valid StatusBarImage object");
			}

			// Every image must match the first one's size, because layout reads only the first
			// box's width and height.
			if (!VerifyImageSize(image.Size))
			{
				throw new ArgumentException("Image size not consistent with current images", "image");
			}

			this.imageList.Add(image);

			PictureBox pbox = new PictureBox();
            // A new image starts disabled, the same state that Stop restores.
            pbox.Image = image.DisabledImage;
			pbox.Size = image.Size;
			pbox.BackColor = Color.Transparent;
			pbox.TabStop = false;
			this.pboxList.Add(pbox);
			this.Controls.Add(pbox);
			
			UpdateLayout();
		}
		
		public bool Running
		{
			get { return running; }
		}

		public void Start()
		{
			this.flashTimer.Enabled = true;
			running = true;
		}

		public void Stop()
		{
			this.flashTimer.Enabled = false;
			this.Message = "";
			this.tickIndex = 0;
			for (int i=0; i<pboxList.Count; i++)
			{
				EnableImage(i, false);
			}
			running = false;
		}

		private void flashTimer_Tick(object sender, System.EventArgs e)
		{
			// Nothing flashes before an image is appended.
			if (this.pboxList.Count == 0) return;
			// The index wraps before it is used, so the value 0 that Stop resets it to is always
			// valid.
			if (tickIndex == this.pboxList.Count)
			{
				tickIndex = 0;
			}
			ProgressBarImage pbimage = (ProgressBarImage)this.imageList[tickIndex];
            PictureBox pbox = (PictureBox)this.pboxList[tickIndex];
            // A box still showing its disabled bitmap is enabled and any other box is disabled,
            // compared by reference. The first pass therefore lights each image and the second
            // turns each off.
            EnableImage(tickIndex, pbox.Image.Equals(pbimage.DisabledImage));
            this.Refresh();
			tickIndex++;
		}

		private void EnableImage(int index, bool enable)
		{
			ProgressBarImage pbimage = (ProgressBarImage)this.imageList[index];
			PictureBox pbox = (PictureBox)this.pboxList[index];
            pbox.Image = enable ? pbimage.EnabledImage : pbimage.DisabledImage;
		}

		private bool VerifyImageSize(Size imgSize)
		{
			if (imageList.Count == 0)
			{
				return true;
			}

			return (((ProgressBarImage)this.imageList[0]).Size.Equals(imgSize));
		}
		
		private void UpdateLayout()
		{
			int recWidth = this.RecommendedWidth();
			int recHeight = this.RecommendedHeight();
			this.Size = new Size(recWidth, recHeight);
			lblMessage.Size = new Size(recWidth - 2 * kHorizontalPad, lblMessage.Height);
			lblMessage.Location = new Point(kHorizontalPad, recHeight - lblMessage.Height);
			
			int xcoord = kHorizontalPad;
			int ycoord = kVerticalPad;
			foreach(PictureBox pbox in this.pboxList)
			{
				pbox.Location = new Point(xcoord, ycoord);
				xcoord = xcoord + kHorizontalPad + pbox.Width;
			}
		}

		private int RecommendedWidth()
		{
			if (this.pboxList.Count == 0)
			{
				return 0;
			}

			int numImages = pboxList.Count;
			int imageWidth = ((PictureBox)this.pboxList[0]).Size.Width;
			// Each image gets a pad on its left, plus one trailing pad. For example, 3 images 40
			// wide give 3*40 + 3*30 + 30 = 240, with boxes at x 30, 100 and 170, and the last ends
			// at 210.
			return (numImages * imageWidth) + (numImages * kHorizontalPad) + kHorizontalPad; 
		}

		private int RecommendedHeight()
		{
			if (this.pboxList.Count == 0)
			{
				// With no images the panel is only as tall as the label, and RecommendedWidth
				// gives 0.
				return lblMessage.Height;
			}

			int imageHeight = ((PictureBox)this.pboxList[0]).Size.Height;			
			// For example, a 40-high image with the 23-high label gives 40 + 15 + 23 = 78, so the
			// label starts at 55, where the images end.
			return imageHeight + kVerticalPad + lblMessage.Height;
		}
	}

	public class ProgressBarImage : IDisposable
	{
		Bitmap enabledImage;
		Bitmap disabledImage;
		
		public ProgressBarImage(Bitmap enabled, Bitmap disabled)
		{
			if (enabled == null)
			{
				throw new ArgumentNullException("enabled", "You must supply a valid enabled image");
			}
			if (disabled == null)
			{
				throw new ArgumentNullException("disabled", "You must supply a valid disabled image");
			}			
			if (!(enabled.Size.Equals(disabled.Size)))
			{
				throw new ArgumentException("Images must be have same dimensions");
			}
			enabledImage = enabled;
			disabledImage = disabled;
		}

		public ProgressBarImage(string enabled, string disabled)
		{
			if (enabled == null)
			{
				throw new ArgumentNullException("enabled", "You must supply a valid enabled image name");
			}
			if (disabled == null)
			{
				throw new ArgumentNullException("disabled", "You must supply a valid disabled image name");
			}
			
			Bitmap enabledBitmap = Bitmap.FromFile(enabled) as Bitmap;
			Bitmap disabledBitmap = Bitmap.FromFile(disabled) as Bitmap;
			// Both files are loaded before the size check, and both bitmaps are disposed before
			// throwing so neither is left undisposed.
			if (!(enabledBitmap.Size.Equals(disabledBitmap.Size)))
			{
				enabledBitmap.Dispose();
				disabledBitmap.Dispose();
				throw new ArgumentException("Images must be have same dimensions");
			}

			enabledImage = enabledBitmap;
			disabledImage = disabledBitmap;
		}

		public void Dispose()
		{
			enabledImage.Dispose();
			disabledImage.Dispose();
		}

		public Bitmap EnabledImage
		{
			get { return enabledImage; }
		}
		public Bitmap DisabledImage
		{
			get { return disabledImage; }
		}
		public Size Size
		{
			// The enabled bitmap stands for both, since both constructors reject bitmaps of
			// different sizes.
			get { return enabledImage.Size; }
		}
	}
}
