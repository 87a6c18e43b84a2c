using System;

namespace ContentEngine.RemoteStorage
{
	public class StorageRequest : IDisposable
	{
		/// <summary>
		/// Construct with name of file in cloud
		/// </summary>
		/// <param name="fileName">file's name</param>
		public StorageRequest(string fileName)
		{
			SourceFileName = fileName;
		}

		/// <summary>
		/// Constructor with fileName and fileStream
		/// </summary>
		/// <param name="fileName">file's name</param>
		/// <param name="fileStream">file's content as stream</param>
		public StorageRequest(string fileName, System.IO.Stream fileStream) : this(fileName)
		{
			SourceStream = fileStream;
		}

		public System.IO.Stream SourceStream { get; set; }

		public string SourceFileName { get; set; }

		/// <summary>
		/// A second call does nothing more, because the stream is set to null after closing.
		/// </summary>
		public void Dispose()
		{
			if (SourceStream != null)
			{
				SourceStream.Close();
			}
			SourceStream = null;
		}
	}

	public class FileSystemStorageRequest : StorageRequest
	{
		/// <summary>
		/// Constructor with fileName, and filePath
		/// </summary>
		/// <param name="fileName"> fileName </param>
		/// <param name="filePath"> filePath </param>
		public FileSystemStorageRequest(string fileName, string filePath):base(fileName,null)
		{
			// SourceStream stays null when the file does not exist, so callers have to check it
			// before reading.
			System.IO.FileStream fileStream = null;
			var absFilePath = System.IO.Path.Combine(filePath, fileName);
			if (System.IO.File.Exists(absFilePath))
			{
				// The file is opened for reading only and shares nothing, so other opens of the file
				// fail until Dispose.
				fileStream = System.IO.File.Open(absFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			}
			SourceStream = fileStream;
		}

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>The file path.</value>
		public string FilePath { get; set; }
	}
}
