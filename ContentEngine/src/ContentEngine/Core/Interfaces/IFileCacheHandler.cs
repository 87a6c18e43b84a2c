using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// One file known to a file cache: its id, revision, where it lies and how big it is.
    /// </summary>
    public struct FileCacheHandlerRecord
    {
        public Guid fileID;
        public Guid revID;
        public string path;
        /// <summary>
        /// With the dot, e.g. ".png".
        /// </summary>
        public string extension;
        public long bytecount;
        public DateTime updateTimeUTC;
    }

    /// <summary>
    /// A set of files keyed by file id, one revision each, raising Added, Changed or Removed as
    /// records come and go.
    /// </summary>
    public interface IFileCacheHandler
    {
        event Action<FileCacheHandlerRecord> Added;
        event Action<FileCacheHandlerRecord> Changed;
        event Action<FileCacheHandlerRecord> Removed;

        IList<FileCacheHandlerRecord> GetAll();
        FileCacheHandlerRecord? Get(Guid fileID);
        byte[] GetBytes(Guid fileID);
        void Put(string sourcePath, Guid fileID, Guid revID, Action<bool> callback);
        void PutBytes(byte[] data, string extension, Guid fileID, Guid revID, Action<bool> callback);
        bool Remove(Guid fileID);
    }
}
