/*
 * Runs handlers at a fixed interval, either without end or for a set number of ticks. The
 * DispatcherTimer's Tick calls OnTimer, which raises OnPoll. When Count is positive, OnTimer also
 * advances mCounter until it equals Count, then raises OnPollEnd and stops. Start raises
 * OnPollStart and, when asked to reset, zeroes the counter so a partly finished run begins again.
 * Stop halts the timer and raises OnPollEnd. Interval and Count can be set through the
 * constructors or the properties before Start.
 */
namespace ca.talvetec.utility {
using System;

using System.Windows.Threading; // uses DispatchTimer, not System.Threading.Timer, SO OnPoll events run on UI thread

	/// <summary>
	/// A class to run a block of code at a set interval for a limited time period.
	/// </summary>
	public class Poller {
		/// <summary>
		/// The delegate called when the Poller fires. Useful to run a block of code at a defined interval.
		/// </summary>
		/// <param name="sender">The Poller that fired the event.</param>
		public delegate void OnPollDelegate(object sender);
		
		/// <summary>
		/// Fired when the Poller fires. Code inside the event is executed at a set interval for a set length of time.
		/// </summary>
		public event OnPollDelegate OnPoll;			

		
		/// <summary>
		/// The delegate called when the Poller starts. Useful to run a block of code when the poll begins.
		/// </summary>
		/// <param name="sender">The Poller that fired the event.</param>
		public delegate void OnPollStartDelegate(object sender);
		
        /// <summary>
        /// Fired when the Poller starts.
		/// Code inside this event is executed once when the poll begins.
        /// </summary>
		public event OnPollStartDelegate OnPollStart;		

		
		/// <summary>
		/// The delegate called when the Poller ends. Useful to run a block of code when the poll ends.
		/// </summary>
		/// <param name="sender">The Poller that fired the event.</param>
		public delegate void OnPollEndDelegate(object sender);
		
        /// <summary>
        /// Fired when the Poller ends.
		/// Code inside this event is executed once when the poll ends.
        /// </summary>
		public event OnPollEndDelegate OnPollEnd;				
		
		

		/// <summary>
		/// Single timer for the instance; every constructor creates it and hooks Tick to OnTimer,
		/// so Interval and IsRunning can read it at once.
		/// </summary>
		private DispatcherTimer mTimer;
		/// <summary>
		/// Ticks allowed per run; zero or a negative value means no limit, since OnTimer only
		/// counts when this is above zero.
		/// </summary>
		private int mCount;
		/// <summary>
		/// Ticks already fired; it is kept across Stop and Start(false) and only zeroed by
		/// Start(true).
		/// </summary>
		private int mCounter;
				

		/// <summary>
		/// Callback when the timer fires.
		/// </summary>
		/// 
		/// <param name="sender">Object that sent the event arguments.</param>
		/// <param name="e">Event arguments that were sent.</param>
		
		void OnTimer(object sender, EventArgs e) {
			// Catches a counter that already equals Count when a tick arrives, as after Start
			// without reset once a run has finished.
			if(mCount > 0 && mCounter == mCount)  {
				Stop();
				return;
			}
			
			if(OnPoll != null)
				OnPoll(this);
	
			// Counting happens after OnPoll, so with Count = 3 the handlers run on ticks one, two
			// and three, and the third tick ends the poll.
			if(mCount > 0) {
				mCounter++;
				if(mCounter == mCount) {
					Stop();
				}
			}		

		}
		
        /// <summary>
        /// Gets or sets the frequency of the timer in seconds.
        /// </summary>
        /// 
		public double Interval {
			get {
				return mTimer.Interval.TotalSeconds;
			}
			
			set {
				// Stored as a TimeSpan, so 0.5 becomes 500 ms; the getter converts it back to
				// seconds.
				mTimer.Interval = TimeSpan.FromSeconds(value);
			}
		}

        /// <summary>
        /// Gets or sets number of times the timer will fire. 
		/// 0 = infinite.
        /// </summary>
		public int Count {
			get {
				return mCount;
			}
			
			set {
				mCount = value;
			}
		}

		
        /// <summary>
        /// Gets whether the timer is running.
        /// </summary>
		public bool IsRunning {
			get {
				// Follows the DispatcherTimer, so it turns false after Stop, including the
				// automatic stop at the end of a counted run.
				return mTimer.IsEnabled;
			}
		}
		
		
		/// <summary>
        /// Constructor.
        /// </summary>
		public Poller() {
			mTimer = new DispatcherTimer();
    		mTimer.Tick += new EventHandler(OnTimer);
		}
	
		
        /// <summary>
        /// Constructor.
        /// </summary>
        /// 
        /// <param name="interval">The frequency of the timer in seconds.</param>
		public Poller(double interval) {
			mTimer = new DispatcherTimer();
			mTimer.Interval = TimeSpan.FromSeconds(interval);
    		mTimer.Tick += new EventHandler(OnTimer);
		}

		
        /// <summary>
        /// Constructor.
        /// </summary>
        /// 
        /// <param name="interval">The frequency of the timer in seconds.</param>
        /// <param name="count">Number of times the timer will fire. 0 = infinite.</param>
		public Poller(double interval, int count) {
			mTimer = new DispatcherTimer();
			mTimer.Interval = TimeSpan.FromSeconds(interval);
    		mTimer.Tick += new EventHandler(OnTimer);	
			
			// The interval-only constructors leave Count at zero, which polls until Stop is
			// called.
			mCount = count;
		}
		
		
		/// <summary>
		/// Starts the timer without resetting the counter.
		/// </summary>
		public void Start() {
			Start(false);
		}
		
		
		/// <summary>
		/// Starts the timer.
		/// </summary>
		/// 
        /// <param name="reset">Reset the firing counter to 0.</param>
		/// <remarks>You should reset the count if the desired effect is to reset the timer before the full count has completed.</remarks>
		public void Start(bool reset) {
			// The timer starts before OnPollStart is raised, so IsRunning is already true inside
			// that handler; the first tick comes one Interval later, not at once.
			mTimer.Start();
			
			if(reset)
				mCounter = 0;
			
			if(OnPollStart != null)
				OnPollStart(this);
		}
		
		
		/// <summary>
		/// Stops the timer.
		/// </summary>
		public void Stop() {
			// OnPollEnd is raised on every call, even when the timer was not running.
			mTimer.Stop();
			
			if(OnPollEnd != null)
				OnPollEnd(this);
		}
	}
}
