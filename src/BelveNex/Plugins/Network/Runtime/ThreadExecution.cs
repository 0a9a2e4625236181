/*
 * Runs a piece of work on a separate thread while the calling thread keeps the activity
 * responsive. Every 100 ms the caller pumps messages, raises Progress by one, and checks for an
 * abort. On an abort it aborts the worker and throws AmAbortException. Otherwise it waits until
 * the worker finishes and rethrows any exception the worker caught.
 */
using System.Runtime;
using System;
using System.Threading;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Runtime
{
    public class ThreadExecution
    {
        public delegate void Function();

        public static void Execute(Function function, BelveNex.Plugins.Runtime.ActivityRuntime activityRuntime)
        {
            bool threadEnded = false;
            Exception threadException = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    function();
                }
                catch (Exception ex)
                {
                    threadException = ex;
                }
                finally
                {
                    threadEnded = true;
                }
            });
            
            thread.Start();
            
            while (!threadEnded)
            {   
                Thread.Sleep(100);
                activityRuntime.PumpMessages();
                // Progress rises by one per tick and stops at 80: starting from 30, it reaches 80
                // after 50 ticks, about five seconds.
                if (activityRuntime.Progress < 80)
                {
                    activityRuntime.Progress++;
                }
                if (activityRuntime.IsTaskAborting)
                {
                    thread.Abort();
                    throw new AmAbortException();  
                }
                
            }
            if (threadException != null)
            {
                // The worker's exception is raised on the calling thread, so callers can catch it
                // as if the function had run inline.
                throw threadException;
            }
        }
    }
}
