// Stand-in for Silverlight for Windows Phone 7.1's navigation (System.Windows.Navigation) and UI
// thread (System.Windows.Threading): one UI thread that runs what is handed to its Dispatcher, also
// the completions that WebClient posts back to the thread that started it.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private int _pending;

        internal static Dispatcher Ui;

        /// <summary>
        /// Starts the UI thread; an exception that escapes an action goes to the app.
        /// </summary>
        internal Dispatcher(Action<Exception> unhandled)
        {
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
                foreach (Action action in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        unhandled(ex);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _pending);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void BeginInvoke(Action a)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(a);
        }

        /// <summary>
        /// Waits until the UI thread has nothing left to run, or waits for the user's answer to a
        /// message box.
        /// </summary>
        internal void WaitIdle()
        {
            while (_pending > 0 && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                Thread.Sleep(10);
            }
        }
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _dispatcher.BeginInvoke(() => d(state));
        }
    }
}
