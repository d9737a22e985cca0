/*
 * Logs a message at a chosen log4net level, Debug when none is given, and skips the call when that
 * level is disabled.
 */
using System;
using log4net;
using log4net.Core;

namespace Common.Client
{
	public static class LogExtensions
	{
		public static void Write(this ILog log, object message, Exception exception, Level level = null)
		{
			if (level == null)
			{
				level = Level.Debug;
			}
			if (log.Logger.IsEnabledFor(level))
			{
				log.Logger.Log(log.GetType(), level, message, exception);
			}
		}

		public static void Write(this ILog log, object message, Level level = null)
		{
			Write(log, message, null, level);
		}
	}
}
