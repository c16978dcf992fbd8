using System;
using System.Windows.Threading;

namespace CSM.Common
{
    /// <summary>
    /// Runs an action on the creating thread's dispatcher a delay after it was requested; the
    /// requests made within the delay collapse into one call.
    /// </summary>
    public class DeferredDispatcherInvoker
    {
        private readonly Action _action;
        private readonly DispatcherTimer _timer;

        public DeferredDispatcherInvoker(DispatcherPriority priority, TimeSpan delay, Action action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
            _timer = new DispatcherTimer(priority, Dispatcher.CurrentDispatcher) { Interval = delay };
            _timer.Tick += OnTick;
        }

        /// <summary>
        /// True: each request starts the delay again, so the action runs once the requests stop.
        /// False: the first request fixes the time of the call.
        /// </summary>
        public bool ExtendTimeout { get; set; }

        /// <summary>
        /// Requests the call; may be called from any thread.
        /// </summary>
        public void BeginDeferredInvoke()
        {
            if (!_timer.Dispatcher.CheckAccess())
            {
                _timer.Dispatcher.BeginInvoke(new Action(BeginDeferredInvoke));
                return;
            }

            if (_timer.IsEnabled)
            {
                if (!ExtendTimeout)
                    return;
                _timer.Stop();
            }
            _timer.Start();
        }

        /// <summary>
        /// Drops a requested call that has not run yet.
        /// </summary>
        public void CancelDeferredInvoke()
        {
            _timer.Stop();
        }

        private void OnTick(object sender, EventArgs e)
        {
            _timer.Stop();
            _action();
        }
    }
}
