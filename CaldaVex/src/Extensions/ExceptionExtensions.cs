using System;
using System.Text;

namespace CaldaVex.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The failure's type, message and stack, followed by those of each inner exception.
        /// </summary>
        public static string GetExceptionText(this Exception ex)
        {
            var builder = new StringBuilder();
            for (var current = ex; current != null; current = current.InnerException)
            {
                builder.AppendLine($"{current.GetType().FullName}: {current.Message}");
                builder.AppendLine(current.StackTrace);
            }
            return builder.ToString();
        }
    }
}
