using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace LandaTix.Tests
{
    /// <summary>
    /// The WinForms UI thread (STA, with a message loop) for the program's forms, as the program's
    /// own Main gives them. The program has one UI thread, and so do the tests: the background
    /// workers post their completion to the thread that started them.
    /// </summary>
    public sealed class UiThread
    {
        private static readonly Lazy<UiThread> shared = new Lazy<UiThread>(() => new UiThread());

        public static UiThread Shared => shared.Value;

        private readonly Thread thread;
        private Control invoker;
        private readonly ManualResetEventSlim ready = new ManualResetEventSlim();

        private UiThread()
        {
            thread = new Thread(() =>
            {
                invoker = new Control();
                invoker.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
        }

        public T Run<T>(Func<T> func)
        {
            if (!invoker.InvokeRequired)
                return func();
            IAsyncResult call = invoker.BeginInvoke(func);
            if (!call.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The UI thread did not answer");
            return (T)invoker.EndInvoke(call);
        }

        public void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        /// <summary>
        /// Queues the action on the UI thread without waiting (for calls that open a modal window).
        /// </summary>
        public void Post(Action action)
        {
            invoker.BeginInvoke(action);
        }

        /// <summary>
        /// Waits until the condition holds (checked on the UI thread), failing after 10 seconds.
        /// </summary>
        public void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(10))
                    throw new TimeoutException("Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }
    }
}
