using System;
using System.Threading.Tasks;
using CaldaVex.Base;

namespace CaldaVex.Extensions
{
    public static class TaskEx
    {
        /// <summary>
        /// Starts the work on the thread pool and returns at once; a failure goes to ExceptionCore
        /// without sending the user to the error page.
        /// </summary>
        public static void FireAndForget(Func<Task> work)
        {
            Task.Run(async () =>
            {
                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    ExceptionCore.SubmitUnhandledException?.Invoke(ex, false);
                }
            });
        }
    }
}
