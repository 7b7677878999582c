/*
 * A panel holding a docked label that shows a list of appended strings one after another on a 300
 * ms timer, giving rotating status text. AppendText fills the list and makes the first non-empty
 * string the resting text. Start enables the timer, and each tick shows the next string, wrapping
 * back to the first. Stop disables the timer, resets the position and puts the resting text back.
 * The label takes the panel's font whenever that font changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace client.ui.controls
{
	public class TextProgressBar : Panel
	{
		// Private stuff
		private System.Windows.Forms.Timer flashTimer;
		/// <summary>
		/// Strings shown in turn by the timer ticks; AppendText adds to it.
		/// </summary>
		private ArrayList textList = new ArrayList();
		/// <summary>
		/// Resting text, taken from the first append that finds the label empty and restored by
		/// Stop.
		/// </summary>
		private string startext = string.Empty;
		/// <summary>
		/// Position in textList of the string the next tick will show.
		/// </summary>
		private int tickIndex = 0;
		private bool running = false;
		Label lbl = null;

		public TextProgressBar()
		{
			// UI Setup
			Initialize();			
		}

		~TextProgressBar()
		{
			this.Dispose(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				flashTimer.Dispose();
			base.Dispose(disposing);
		}

		private void Initialize()
		{			
			lbl = new Label();

			this.Name					= "TextProgressBar";
			this.Size					= new Size(100, 30);
			this.TabStop				= false;
			this.BackColor				= Color.Transparent ;
			this.BorderStyle            = BorderStyle.None ;
			// The label fills the panel, so the panel's font must be copied to it for the change
			// to show.
			this.FontChanged			+= new EventHandler(fontchanged);

			lbl.FlatStyle				= FlatStyle.System ;
			lbl.Name					= "bar";
			lbl.TabStop					= false;
			lbl.BorderStyle				= System.Windows.Forms.BorderStyle.None;
			lbl.Dock					= DockStyle.Fill;
			lbl.BackColor				= Color.White ;
			
			this.Controls.Add(lbl);

			flashTimer					= new System.Windows.Forms.Timer();
			flashTimer.Interval			= 300;
			flashTimer.Tick				+= new EventHandler(flashTimer_Tick);

			tickIndex					= 0;
		}
	
		public void AppendText(string bar)
		{
			if (bar == null)
			{
				throw new System.ArgumentNullException("bar", "You must specify a valid StatusBarText object");
			}
			textList.Add(bar);
			// Appending "A" then "B" shows "A" and keeps "A" as the resting text; "B" is only seen
			// while running.
			if (lbl.Text == String.Empty)
				lbl.Text = startext = bar;
		}

		public void AppendText(string[] bars)
		{
			foreach(string bar in bars)
			{
				AppendText(bar);
			}
		}
		
		public bool Running
		{
			get
			{
				return running;
			}
		}

		public void Start()
		{
			flashTimer.Enabled = true;
			running = true;
		}

		public void Stop()
		{
			flashTimer.Enabled = false;
			// Resetting here makes the next Start begin again from the first string.
			tickIndex = 0;
			EnableText(startext);
			running = false;
			
		}

		private void flashTimer_Tick(object sender, EventArgs e)
		{
			// With three strings, the ticks show indexes 0, 1, 2 and then wrap to 0.
			if (tickIndex == textList.Count)
				tickIndex = 0;

			EnableText((string)textList[tickIndex]);
			this.Refresh();
			tickIndex ++;
		}

		private void EnableText(string text)
		{
			lbl.Text = text;

		}

		private void fontchanged(object sender, EventArgs args)
		{
			TextProgressBar tb = (TextProgressBar) sender;
			lbl.Font = tb.Font;
		}
	}
}
