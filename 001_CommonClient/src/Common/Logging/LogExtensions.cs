using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Common.Logging
{
    public static class LogExtensions
    {
        /// <summary>
        /// Gets the class that calls this method, to name its logger (<c>LogManager.GetLogger(LogExtensions.GetCurrentClassLogger())</c>).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Type GetCurrentClassLogger()
        {
            return new StackFrame(1, false).GetMethod().DeclaringType;
        }
    }
}
