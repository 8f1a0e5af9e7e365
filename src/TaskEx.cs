/*
 * Runs work on a new background thread for each call and reports its end through a Task built from
 * a TaskCompletionSource. An exception thrown by the work becomes the task's exception instead of
 * escaping the thread. Delay completes a task once, after a single timer interval.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace ralletia
{
    internal class TaskEx
    {
        public static Task Run(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            new Thread(() => {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            }) {
                // Background threads do not keep the process alive when the last foreground thread
                // ends.
                IsBackground = true
            }.Start();
            return tcs.Task;
        }

        public static Task<TResult> Run<TResult>(Func<TResult> function)
        {
            var tcs = new TaskCompletionSource<TResult>();
            new Thread(() => {
                try
                {
                    // The function's return value becomes the task's result.
                    tcs.SetResult(function());
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            }) {
                IsBackground = true
            }.Start();
            return tcs.Task;
        }

        public static Task Delay(int milliseconds)
        {
            var tcs = new TaskCompletionSource<object>();
            // AutoReset false makes the timer fire once.
            var timer = new System.Timers.Timer(milliseconds) { AutoReset = false };
            // The timer disposes of itself in its only Elapsed callback, then completes the task.
            timer.Elapsed += delegate { timer.Dispose(); tcs.SetResult(null);};
            timer.Start();
            return tcs.Task;
        }
    }
}
