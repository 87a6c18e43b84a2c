/*
 * Result of a storage operation: where the file ended up, whether the operation succeeded, any
 * error messages, and the request that produced it.
 */
using System.Collections.Generic;

namespace ContentEngine.RemoteStorage
{
	public class StorageResponse
	{
		public StorageResponse()
		{

		}

		public string PublicPath { get; set; }

		public string DownloadURL { get; set; }

		public StorageRequest Request { get; set; }

		public bool Success { get; set; }

		/// <summary>
		/// Several messages can be returned; the list is null unless something sets it.
		/// </summary>
		public List<string> Error { get; set; }

	}
}
