/*
 * Wraps a pipe in UTF-16 readers and writers that leave the pipe open on disposal, so several can
 * be used over one pipe.
 */
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace Common.Client
{
	public static class PipeStreamExtensions
	{
		public static StreamReader CreateReader(this PipeStream stream)
		{
			return new StreamReader(stream, Encoding.Unicode, detectEncodingFromByteOrderMarks: true, 1024, leaveOpen: true);
		}

		public static StreamWriter CreateWriter(this PipeStream stream)
		{
			return new StreamWriter(stream, Encoding.Unicode, 1024, leaveOpen: true);
		}
	}
}
