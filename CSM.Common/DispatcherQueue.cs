using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace CSM.Common
{
    /// <summary>
    /// Runs queued steps in order on a dispatcher, one dispatcher operation a step, so that the
    /// dispatcher does its work of that priority (layout, rendering) between two steps.
    /// </summary>
    public class DispatcherQueue
    {
        private readonly DispatcherPriority _priority;
        private readonly Dispatcher _dispatcher;
        private readonly Queue<Action> _steps = new Queue<Action>();
        private DispatcherOperation _pending;

        /// <param name="dispatcher">The dispatcher that runs the steps; null for the current one.</param>
        public DispatcherQueue(DispatcherPriority priority, Dispatcher dispatcher)
        {
            _priority = priority;
            _dispatcher = dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        public void QueueInvoke(Action step)
        {
            _steps.Enqueue(step ?? throw new ArgumentNullException(nameof(step)));
            if (_pending == null)
                _pending = _dispatcher.BeginInvoke(new Action(RunNext), _priority);
        }

        /// <summary>
        /// Drops the steps that have not run yet.
        /// </summary>
        public void Cancel()
        {
            _steps.Clear();
            _pending?.Abort();
            _pending = null;
        }

        private void RunNext()
        {
            _pending = null;
            if (_steps.Count == 0)
                return;

            var step = _steps.Dequeue();
            if (_steps.Count > 0)
                _pending = _dispatcher.BeginInvoke(new Action(RunNext), _priority);
            step();
        }
    }
}
