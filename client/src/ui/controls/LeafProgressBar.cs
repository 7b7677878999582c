/*
 * Wraps the native Windows progress bar common control in a WinForms control. CreateParams swaps
 * in the native class name and adds style bits from the Marquee, Vertical and Smooth flags, and
 * CreateHandle then pushes the cached range, position, step and colors into the new window.
 * Property setters store each value in a field and also send it to the window through
 * SendMessageHelper, so the fields are what get reapplied after the handle is recreated. StepIt
 * advances the bar only on every (Delay + 1)th call, counted in _count. An optional WinForms Timer
 * calls StepIt on each tick once EnableTimer is switched on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using utils.helpers;

namespace client.ui.controls
{
    public class LeafProgressBar : Control
    {
        #region Constructor & Destructor

        public LeafProgressBar() {
            // UserPaint is turned off so the native control draws itself instead of OnPaint.
            SetStyle(ControlStyles.UserPaint, false);
            ForeColor = SystemColors.ActiveCaption;
            // The default constructor always creates the timer, which stays disabled until
            // EnableTimer is set.
            InitTimer();
        }

        /// <summary>
        /// Passing false leaves _tmr null, so no timer or Tick handler is ever created.
        /// </summary>
        public LeafProgressBar(bool IsUseTimer) {
            SetStyle(ControlStyles.UserPaint, false);
            ForeColor = SystemColors.ActiveCaption;
            if (IsUseTimer)
                InitTimer();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Stopping the timer and unhooking the handler keeps Tick from calling StepIt against
            // a disposed handle.
            if (_tmr != null) {
                _tmr.Enabled = false;
                _tmr.Tick -= new EventHandler(_tmr_Tick);
            }
            base.Dispose(true);
        }

        #endregion Contructor & Destructor

        #region Private Data

        const string _progressBarClass = "msctls_progress32"; //win32 progress class name

        const string _behaviorCategory = "Behavior"; //category for properties
        // messsges
        const int _wmUser = 0x400;
        /// <summary>
        /// PBM_SETRANGE32 takes the minimum in wParam and the maximum in lParam, each a full 32-bit
        /// value.
        /// </summary>
        const int _pbmSetRange32 = _wmUser + 6;
        const int _pbmSetPos = _wmUser + 2;
        const int _pbmSetStep = _wmUser + 4;
        const int _pbmStepIt = _wmUser + 3;
        const int _pbmSetBarColor = _wmUser + 9;
        /// <summary>
        /// This is the common-control background color message, not an offset from WM_USER.
        /// </summary>
        const int _pbmSetBkColor = 0x2001;
        // styles
        const int _pbsSmooth = 0x01;
        const int _pbsVertical = 0x04;
        const int _pbsMarquee = 0x08;
        // defaults
        const int _defaultMin = 0;
        const int _defaultMax = 100;
        const int _defaultPos = 0;
        const int _defaultStep = 10;
        const bool _defaultMarquee = false;
        const bool _defaultVertical = false;
        const bool _defaultSmooth = false;
        // state

        int _min = _defaultMin;
        int _max = _defaultMax;
        int _pos = _defaultPos;
        int _step = _defaultStep;
        bool _marquee = _defaultMarquee;
        bool _vertical = _defaultVertical;
        bool _smooth = _defaultSmooth;
        int _delay = 0; // 0 = immediately reflect step
        int _count = 0; // steps before refresh
        Timer _tmr = null;
        #endregion Private Data

        #region Properties
        bool _enableTimer = false;
        [DefaultValue(_defaultMarquee), Category(_behaviorCategory)]
        public bool EnableTimer { 
            get { return _enableTimer; }
            set {
                if (_enableTimer != value) {
                    // Enabling the timer resets the native bar to 0, so timer-driven stepping
                    // starts from an empty bar.
                    _tmr.Enabled = _enableTimer = value;
                    if (value)
                        SetPos(0);
                }
            }
        }


        [DefaultValue(_defaultMin), Category(_behaviorCategory)]
		public int Minimum {
			get { return _min; }
			// Setting one bound resends both, so the native range always matches the pair of
			// fields.
			set { _min = value; SetRange(_min, _max); }
		}

		[DefaultValue(_defaultMax), Category(_behaviorCategory)]
		public int Maximum {
			get { return _max; }
			set { _max = value; SetRange(_min, _max); }
		}

		[DefaultValue(_defaultPos), Category(_behaviorCategory)]
		public int Position {
			get { return _pos; }
			set { _pos = value; SetPos(_pos); }
		}

		[DefaultValue(_defaultStep), Category(_behaviorCategory)]
		public int Step {
			get { return _step; }
			set { _step = value; SetStep(_step); }
		}

		[DefaultValue(_defaultMarquee), Category(_behaviorCategory)]
		public bool Marquee {
			get { return _marquee; }
			// Style bits are read only when the window is created, so changing them recreates the
			// handle, and CreateHandle then reapplies the cached state.
			set { _marquee = value; this.RecreateHandle(); }
		}

		[DefaultValue(_defaultVertical), Category(_behaviorCategory)]
		public bool Vertical {
			get { return _vertical; }
			set { _vertical = value; this.RecreateHandle(); }
		}

        [DefaultValue(_defaultSmooth), Category(_behaviorCategory)]
        public bool Smooth
        {
			get { return _smooth; }
			set { _smooth = value; this.RecreateHandle(); }
		}

		/// <summary>
		/// Delay is the number of StepIt calls skipped between real steps; 0 steps on every call.
		/// </summary>
		public int Delay {
			get { return _delay; }
            set { _delay = value; }
        }


        #endregion Properties

        #region Methods

        /// <summary>
        /// With Delay 2, IsReady moves _count from 0 to 1 to 2 and returns false twice, then
        /// matches on the third call, resets to 0 and steps.
        /// </summary>
        public void StepIt() {        
            if (IsReady())
                Win32API.SendMessageHelper(this.Handle, _pbmStepIt, 0, 0);
        }

        #endregion Methods
        #region Overrides

        protected override CreateParams CreateParams {
			get {
				CreateParams p = base.CreateParams;
				p.ClassName = _progressBarClass;
				if (_marquee)
					p.Style |= _pbsMarquee;
				if (_vertical)
					p.Style |= _pbsVertical;
				if (_smooth)
					p.Style |= _pbsSmooth;
				return p;
			}
		}

		protected override void CreateHandle() {
			// The base call creates the native window first, so Handle is valid before the state
			// messages are sent.
			base.CreateHandle();
            SetRange(_min, _max);
			SetPos(_pos);
			SetStep(_step);
			SetColors(this.ForeColor, this.BackColor);
		}

		protected override void OnForeColorChanged(EventArgs e) {
			base.OnForeColorChanged(e);
			SetColors(this.ForeColor, this.BackColor);
		}

		protected override void OnBackColorChanged(EventArgs e) {
			base.OnBackColorChanged(e);
			SetColors(this.ForeColor, this.BackColor);
		}
         
        #endregion Overrides
        #region Helper Methods

		private void SetRange(int min, int max) {
			Win32API.SendMessageHelper(this.Handle, _pbmSetRange32, min, max);
		}

		private void SetPos(int pos) {
			Win32API.SendMessageHelper(this.Handle, _pbmSetPos, pos, 0);
		}

		private void SetStep(int step) {
			Win32API.SendMessageHelper(this.Handle, _pbmSetStep, step, 0);
		}
		
		/// <summary>
		/// Builds a COLORREF laid out as 0x00BBGGRR and drops alpha; for example, red (255,0,0)
		/// gives 0x0000FF and blue (0,0,255) gives 0xFF0000.
		/// </summary>
		private int Color2ColorRef(Color c) {
			int r = c.R;
			int g = c.G << 8;
			int b = c.B << 16;
			return r | g | b;
		}

		private void SetColors(Color foreColor, Color backColor) {
            // Both color messages carry the color in lParam, with wParam left at 0.
            Win32API.SendMessageHelper(this.Handle, _pbmSetBarColor, 0, Color2ColorRef(foreColor));
            Win32API.SendMessageHelper(this.Handle, _pbmSetBkColor, 0, Color2ColorRef(backColor));
        }

        private bool IsReady() {
            if (_count == _delay) {
                _count = 0;
                return true;
            }
            else
                _count = _count + 1;
            return false;
        }

        private void InitTimer() {
            _tmr = new Timer();
            // The interval reuses the step default, so the timer ticks every 10 ms.
            _tmr.Interval = _defaultStep;
            _tmr.Tick += new EventHandler(_tmr_Tick);
        }

        private void _tmr_Tick(object sender, EventArgs e) {
            // Ticks go through StepIt, so Delay also throttles timer-driven steps.
            StepIt();
        }

        #endregion Helper Methods
    }
}
