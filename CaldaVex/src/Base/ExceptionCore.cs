/*
 * Helpers that await a task or run a delegate and discard exceptions, either every type or only
 * task cancellation. A static delegate field serves as a hook for reporting unhandled exceptions.
 */
using System;
using System.Threading.Tasks;

namespace CaldaVex.Base
{
    public class ExceptionCore
    {
        public delegate void ODExceptionEventHandler(Exception ex, bool doNavigateUserToErrorPage);
        public static ODExceptionEventHandler SubmitUnhandledException;
        /// <summary>
        /// The task is awaited inside the try, so a fault raised later by the returned task is
        /// discarded as well as a synchronous throw.
        /// </summary>
        public static async Task SwallowAnyException(Func<Task> a)
        {

            try
            {
                await a();
            }
            catch (Exception)
            {
            }
        }

        public static void SwallowAnyException(Action a)
        {
            try
            {
                a();
            }
            catch (Exception)
            {
            }
        }

        public static async Task SwallowTaskCanceledException(Task t)
        {
            try
            {
                await t;
            }
            //we're just throwing this one away
            catch (System.Threading.Tasks.TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// func() runs before the other overload's try begins, so a synchronous throw from it
        /// escapes. Exception types other than TaskCanceledException also propagate.
        /// </summary>
        public static Task SwallowTaskCanceledException(Func<Task> func)
        {
            return SwallowTaskCanceledException(func());
        }
    }
}
