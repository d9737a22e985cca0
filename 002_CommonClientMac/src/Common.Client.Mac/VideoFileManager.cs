using System;
using System.Collections.Generic;

namespace Common.Client.Mac
{
	/// <summary>
	/// Names, combines and transcodes the video files of recorded sessions.
	/// </summary>
	public abstract class VideoFileManager
	{
		/// <summary>Where to save the recording named fileName.</summary>
		public abstract String GetRecordingFilePath(ConnectionSettings.ConnectionRole role, String fileName, Boolean overwrite = false);

		/// <summary>Joins the files into one; destination is the joined file.</summary>
		public abstract Boolean CombineFiles(List<String> files, out String destination);

		/// <summary>Joins the files that the folder's concat.txt lists into one; destination is the joined file.</summary>
		public abstract Boolean CombineFolder(String folder, out String destination);

		/// <summary>Writes the input file in the destination folder.</summary>
		public abstract Boolean TranscodeFile(String inputFile, String destinationDirectory);
	}
}
