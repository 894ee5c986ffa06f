using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace LandaTix.Tests
{
    /// <summary>
    /// A WinForms UI thread (STA, with a message loop) for the program's forms, as the program's
    /// own Main gives them.
    /// </summary>
    public sealed class UiThread : IDisposable
    {
        private readonly Thread thread;
        private Control invoker;
        private readonly ManualResetEventSlim ready = new ManualResetEventSlim();

        public UiThread()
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
            return (T)invoker.Invoke(func);
        }

        public void Run(Action action)
        {
            invoker.Invoke(action);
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

        public void Dispose()
        {
            invoker.Invoke(new Action(Application.ExitThread));
            thread.Join(5000);
        }
    }
}
