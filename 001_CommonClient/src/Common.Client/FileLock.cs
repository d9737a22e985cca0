using System;
using System.Collections.Concurrent;
using System.IO;

namespace Common.Client
{
	/// <summary>Runs actions on a file one at a time: the action on a file never overlaps another on the same file.</summary>
	internal static class FileLock
	{
		private static readonly ConcurrentDictionary<string, object> locks = new ConcurrentDictionary<string, object>();

		internal static void Run(string path, Action action)
		{
			object fileLock = locks.GetOrAdd(Path.GetFullPath(path), _ => new object());
			lock (fileLock)
			{
				action();
			}
		}
	}
}
