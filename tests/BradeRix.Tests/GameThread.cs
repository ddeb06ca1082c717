using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace BradeRix.Tests
{
    /// <summary>
    /// MonoGame binds its graphics to the first thread that uses them, so every game of the tests
    /// runs on this one thread.
    /// </summary>
    static class GameThread
    {
        static readonly BlockingCollection<Action> jobs = new BlockingCollection<Action>();

        static GameThread()
        {
            new Thread(() => { foreach (Action job in jobs.GetConsumingEnumerable()) job(); }) { IsBackground = true }.Start();
        }

        public static void Run(Action body)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                jobs.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }
    }
}
