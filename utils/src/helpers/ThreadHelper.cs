/*
 * Runs one delegate on a background thread and can abort it after a set lifetime, counted by a
 * Windows Forms timer that runs alongside the thread. Both constructors store the delegate, build
 * the timer and create the thread without starting it. Start tells the optional IThreadContainer,
 * enables the timer and starts the thread. When the delegate returns or is aborted, RunThread
 * stops the timer and reports the stop to the container under the same property name. Suspend and
 * Resume switch the timer together with the thread, so paused time is not counted.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace utils.helpers
{
    public class ThreadHelper : IDisposable
    {
        private Thread thread_ = null;
    
        public ThreadHelper(MethodThread methodTread)
        {
            mthThread = methodTread;
            InitializeTimer();
            thread_ = new Thread(new ThreadStart(RunThread));
            // A background thread does not keep the process alive, so an unfinished delegate is
            // cut off when the last foreground thread exits.
            thread_.IsBackground = true;

        }

        /// <summary>
        /// When the thread starts and again when it stops, the container, if given, receives
        /// propertyName together with this helper.
        /// </summary>
        public ThreadHelper(MethodThread methodTread, string propertyName, IThreadContainer treadcontainer)
        {
            mthThread = methodTread;
            propertyName_ = propertyName;
            treadcontainer_ = treadcontainer;
            InitializeTimer();
            thread_ = new Thread(new ThreadStart(RunThread));
            thread_.IsBackground = true;

        }
        #region IniTimer
        private void InitializeTimer()
        {
            timer_ = new System.Windows.Forms.Timer();
            // Each tick adds a fixed 100 to durationLife_, whatever this interval is, so LifeTime
            // is measured in steps of 100 per tick. Tick is raised through a Windows message loop,
            // so ticks arrive only while the UI thread is pumping messages.
            timer_.Interval = 10;
            timer_.Tick += new EventHandler(timer__Tick);

        }
        #endregion // IniTimer

        #region RunThread
        private void RunThread()
        {
            // The finally block runs whether the delegate returns or is aborted, so in both cases
            // the timer stops and the container hears of the end.
            try
            {
                mthThread.Invoke();

            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                timer_.Enabled = false;
                if (treadcontainer_ != null)
                    treadcontainer_.StopedThread(propertyName_, this);
            }
        }
        #endregion //RunThread

        #region timer__Tick
        /// <summary>
        /// When the lifetime check is on, each tick either aborts the thread or adds 100 to
        /// durationLife_.
        /// </summary>
        private void timer__Tick(object sender, System.EventArgs e)
        {
            // Example with LifeTime 1000: eleven ticks raise durationLife_ from 0 to 1100, and the
            // twelfth tick sees 1100 > 1000 and aborts. Nothing here resets durationLife_, so
            // counted time carries over across Suspend and Resume.
            if (useLifeTime_)
            {
                if (durationLife_ > lifeTime_)
                    thread_.Abort();
                else
                    durationLife_ += 100;	
            }
        }
        #endregion // timer__Tick

        #region Start
        public void Start()
        {
            if (treadcontainer_ != null)
                treadcontainer_.StartThread(propertyName_, this);
            // The timer is enabled before the thread starts, so the lifetime count covers the
            // whole run. Start can be called only once, because a second Thread.Start on the same
            // thread throws ThreadStateException.
            timer_.Enabled = true;
            thread_.Start();

        }
        #endregion //start

        #region Suspend()
        public void Suspend()
        {
            // The timer is switched off first, so a suspended thread does not use up its lifetime.
            timer_.Enabled = false;
            thread_.Suspend();
        }
        #endregion //

        #region Resume()
        public void Resume()
        {
            timer_.Enabled = true;
            thread_.Resume();
        }
        #endregion //Resume()

        #region Interrupt()
        public void Interrupt()
        {
            thread_.Interrupt();
        }
        #endregion //Interrupt()

        #region Join()
        public void Join()
        {
            thread_.Join();
        }
        #endregion//Join()

        #region Abort()
        public void Abort()
        {
           
            thread_.Abort();
        }
        #endregion

        #region LifeTime
        public long LifeTime
        {
            get
            {
                return lifeTime_;
            }
            set
            {
                // A value outside 100 to 1000000 is silently ignored and the old value is kept.
                // With the default of 100, the third tick aborts: 0 and then 100 are not above
                // 100, but 200 is.
                if(lifeTime_!=value)
                {
                    if(value<100 || value>1000000)
                        return;
                    lifeTime_ = value;
                }
            }
        }
        #endregion //LifeTime

        #region UseLifeTime
        public bool UseLifeTime
        {
            get
            {
                return useLifeTime_;
            }
            set
            {
                if(useLifeTime_!=value)
                    useLifeTime_ = value;
            }
        }
        #endregion//UseLifeTime

        #region Name
        public string Name
        {
            get
            {
               return thread_.Name;
            }
        }
        #endregion // Name

        #region Priority
        public System.Threading.ThreadPriority Priority
        {
            get
            {
                return thread_.Priority;
            }
            set
            {
                if(thread_.Priority!=value)
                    thread_.Priority = value;
            }
        }
        #endregion //Priority

        #region IsAlive
        public bool IsAlive
        {
            get
            {
                return thread_.IsAlive;
            }
        }
        #endregion //IsAlive

        #region IDisposable Members
        /// <summary>
        /// Dispose unhooks and disposes the timer and drops the container, but it leaves the thread
        /// running. If RunThread finishes later, it finds no container and sends no StopedThread.
        /// </summary>
        public void Dispose()
        {
            timer_.Tick -= new EventHandler(timer__Tick);
            timer_.Dispose();
            treadcontainer_ = null;
        }
        #endregion

        #region Private members
        private System.Windows.Forms.Timer timer_ = null;
        private IThreadContainer treadcontainer_ = null;
        private string propertyName_ = string.Empty;
        private long lifeTime_ = 100;
        private bool useLifeTime_ = false;
        private long durationLife_ = 0;
        private MethodThread mthThread=null;
	
        #endregion
    }
}
