/*
 * Presents the repo's FileInfo documents as file-cache records. A live query over all FileInfo
 * items turns each added, changed or deleted batch into one Added, Changed or Removed call per
 * item, while Get and GetAll build records on demand. The handler is read-only: the binary-data,
 * write and delete members throw NotImplementedException.
 */
namespace ContentEngine.Services.Sync
{
    using ContentEngine.Core.Interfaces;
    using ContentEngine.Core.Assets;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ContentEngine.Services.Events;
    using static ContentEngine.Services.Events.DataEvents;

    public class FileInfoHandler : IFileCacheHandler
    {
        public FileInfoHandler( IRepo<IPoco, Guid> repo, DataEvents events )
        {
            Data = repo;
            // The predicate accepts every FileInfo, so the query tracks all of them, and
            // subscribing here lets events flow from construction onward.
            _fileInfoQuery = new LiveListQuery<FileInfo>( new CustomListQuery<ContentEngine.Core.Assets.FileInfo>(f=> true ) , repo, events );
            _fileInfoQuery.ResultsChanged += _fileInfoQuery_ResultsChanged;
        }


        public event Action<FileCacheHandlerRecord> Added;

        public event Action<FileCacheHandlerRecord> Changed;

        public event Action<FileCacheHandlerRecord> Removed;

        //=======================================
        // Handlers 

        private WeakReference repoRef;
        private LiveListQuery<FileInfo> _fileInfoQuery;

        /// <summary>
        /// The repo is held through a WeakReference, so this handler does not keep it alive; once
        /// the repo is collected, Data returns null.
        /// </summary>
        private IRepo<IPoco, Guid> Data
        {
            get => repoRef != null ? repoRef.Target as IRepo<IPoco, Guid> : null;
            set => repoRef = value != null ? new WeakReference( value ) : null;
        }

        /// <summary>
        /// Each item is cast to FileInfo, relying on the query yielding only FileInfo results. A
        /// batch is skipped when its event has no subscriber, and other event types are ignored.
        /// </summary>
        private void _fileInfoQuery_ResultsChanged( DataEvents.EventTypes eventType, IList<IPoco> objsChanged )
        {
            // modifying files always results in added/changed/removed events, 
            // since the underlying data is physical, not virtual.
            if( eventType == EventTypes.PocoAdded )
            {
                if( Added != null )
                {
                    for( var i = 0; i < objsChanged.Count; ++i )
                        Added( FileInfoToRecord( ( FileInfo )objsChanged[ i ] ) );
                }
            }
            else if( eventType == EventTypes.PocoChanged )
            {
                if( Changed != null )
                {
                    for( var i = 0; i < objsChanged.Count; ++i )
                        Changed( FileInfoToRecord( ( FileInfo )objsChanged[ i ] ) );
                }
            }
            else if( eventType == EventTypes.PocoDeleted )
            {
                if( Removed != null )
                {
                    for( var i = 0; i < objsChanged.Count; ++i )
                        Removed( FileInfoToRecord( ( FileInfo )objsChanged[ i ] ) );
                }
            }
        }


        /// <summary>
        /// Returns null whenever Data.Get returns null for this ID.
        /// </summary>
        public FileCacheHandlerRecord? Get( Guid fileID )
        {
            var fir = Data.Get<FileInfo>(fileID);
            if( fir != null)
            {
                return FileInfoToRecord( fir );
            }
            return null;
        }

        public IList<FileCacheHandlerRecord> GetAll()
        {
            // Reads through the live query rather than the repo, so it lists the same FileInfo set
            // that the events describe.
            return _fileInfoQuery.Get().Select( fi => FileInfoToRecord( fi ) ).ToArray();
        }

        public byte[] GetBytes(Guid fileID)
        {
            throw new NotImplementedException("File info records do not have associated binary data. Use the RemoteURL property to fetch data.");
        }

        public void Put(string sourcePath, Guid fileID, Guid revID, Action<bool> callback)
        {
            throw new NotImplementedException("FileInfoHandler does not support the creation of FileInfo documents or upload of data.");
        }

        public void PutBytes(byte[] data, string extension, Guid fileID, Guid revID, Action<bool> callback)
        {
            throw new NotImplementedException("FileInfoHandler does not support the creation of FileInfo documents or upload of data.");
        }

        public bool Remove(Guid fileID)
        {
            throw new NotImplementedException("FileInfoHandler does not support the deletion of FileInfo documents.");
        }

        //=======================================

        private FileCacheHandlerRecord FileInfoToRecord( FileInfo fi )
        {
            // Fields are copied one to one, and path takes RemoteURL, so a record points at remote
            // data rather than at a local file.
            FileCacheHandlerRecord f = new FileCacheHandlerRecord();
            f.path = fi.RemoteURL;
            f.extension = fi.Extension;
            f.fileID = fi.UID;
            f.revID = fi.Revision;
            f.bytecount = fi.Bytes;
            f.updateTimeUTC = fi.LastUpDate;
            return f;
        }



    }
}
