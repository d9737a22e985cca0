using System;
using System.IO;
using System.Linq;
using RalvaTia.ClientAmo.Properties;
using Common.Models.Command;

namespace Common.Client.File
{
    internal class FileDownloader : IDisposable
    {
        public const long MAX_FILE_SIZE = Int64.MaxValue;

        internal int UploadId { get; private set; }

        internal string Filename { get; private set; }

        internal long Length { get; private set; }

        internal string DestinationFilePath { get; private set; }

        internal string PendingFilePath
        {
            get { return DestinationFilePath + Strings.DotPending; }
        }

        internal FileDownloader(int uploadId, string filename, long length, string destinationFilePath)
        {
            UploadId = uploadId;
            Filename = filename;
            Length = length;
            DestinationFilePath = destinationFilePath;
            _outputFileSize = 0;

            _maxSequenceNumber = Math.Max(1, Convert.ToInt32(Math.Ceiling(length / 65518d)));
            _missingSequences = Enumerable.Repeat(false, _maxSequenceNumber).ToArray();

            Directory.CreateDirectory(Path.GetDirectoryName(DestinationFilePath));
            if (System.IO.File.Exists(PendingFilePath))
            {
                System.IO.File.Delete(PendingFilePath);
            }

            _outputStream = new FileStream(PendingFilePath, FileMode.Append, FileAccess.Write, FileShare.None);
            if (Length > 0)
            {
                _outputStream.Seek(Math.Max(0, Length - 1), SeekOrigin.Begin);
                _outputStream.WriteByte(0x0);
            }
        }

        internal bool AddFilePart(FilePartResponse response)
        {
            if (!response.UploadId.Equals(UploadId))
            {
                return false;
            }

            if (response.SequenceNumber < 1 || response.SequenceNumber > _maxSequenceNumber)
            {
                return false;
            }

            if (response.FilePartLength < 0 || response.FilePartLength > (response.FilePartData?.Length ?? 0))
            {
                return false;
            }

            if (Length > 0)
            {
                _outputStream.Seek((response.SequenceNumber - 1) * 65518L, SeekOrigin.Begin);
                _outputStream.Write(response.FilePartData, 0, response.FilePartLength);
            }

            _outputFileSize += response.FilePartLength;
            _missingSequences[response.SequenceNumber - 1] = true;

            if (Length == _outputFileSize)
            {
                if (_missingSequences.Any(x => !x))
                {
                    throw new Exception(Strings.MissingDataSequence);
                }

                _outputStream.Close();

                if (System.IO.File.Exists(DestinationFilePath) && DestinationFilePath.EndsWith(Strings.AutoUpdateFileName))
                {
                    System.IO.File.Delete(DestinationFilePath);
                }

                System.IO.File.Move(PendingFilePath, DestinationFilePath);

                return true;
            }

            if (_missingSequences.All(x => x))
            {
                throw new Exception(String.Format(Strings.ActualFileSizeDoesNotMatchExpected, Length, _outputFileSize));
            }

            return false;
        }

        private int _maxSequenceNumber;
        private bool[] _missingSequences;

        private FileStream _outputStream;
        private long _outputFileSize;
        bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this._outputStream != null)
                    {
                        this._outputStream.Close();
                    }

                }

                this.disposed = true;
            }
            System.IO.File.Delete(PendingFilePath);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
