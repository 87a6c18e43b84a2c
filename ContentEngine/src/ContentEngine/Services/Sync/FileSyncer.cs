/*
 * Mirrors records from a source file cache handler into a destination handler, copying files whose
 * path exists on disk and downloading the rest into a scratch directory first. Sync compares both
 * handlers by fileID, removes destination records the source lacks and queues new or changed ones.
 * BeginSync then starts worker threads that take records from _sourceQueue and hold them in
 * _activeRecords while a copy or download runs. The workers report back through taskFinished, and
 * the run ends in FinishSync once both lists are empty. Shared lists and counters are guarded by
 * lock(this), and source Added/Changed events can queue work and restart a continuous sync.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Helpers;
using System.Threading;

namespace ContentEngine.Services.Sync
{
    public class FileSyncer : ISyncable
    {
        private IFileCacheHandler remoteHandler;
        private IFileCacheHandler localHandler;
        private String _responseCacheDir;
        /// <summary>
        /// Records waiting for a worker, taken from the front; AddToQueue moves a re-queued fileID
        /// to the back.
        /// </summary>
        private List<FileCacheHandlerRecord> _sourceQueue;
        /// <summary>
        /// filesToSync only decides whether BeginSync finishes at once; bytesToSync and bytesSynced
        /// drive SyncPercentComplete and the remaining-size log.
        /// </summary>
        private int filesToSync;
        private long bytesToSync;
        private long bytesSynced;
        private SyncParams _syncParams;
        private int maxWorkers = 3;
        /// <summary>
        /// A worker keeps running only while its thread is listed here; removing threads from the
        /// list is how they are told to stop.
        /// </summary>
        private List<Thread> _workerThreads;
        /// <summary>
        /// Records handed to a worker and not yet reported through taskFinished; entries are
        /// matched by equality, so the same fileID with a new revID is a separate entry.
        /// </summary>
        private List<FileCacheHandlerRecord> _activeRecords;

        public FileSyncer(IFileCacheHandler sourceHandler, IFileCacheHandler destHandler, String responseCacheDir)
        {
            remoteHandler = sourceHandler;
            localHandler = destHandler;
            // Only the directory part of the argument is kept, e.g. "cache/responses/x" gives
            // "cache/responses"; downloads are written there.
            _responseCacheDir = Path.GetDirectoryName(responseCacheDir);

            if (!Directory.Exists(_responseCacheDir))
            {
                Directory.CreateDirectory(_responseCacheDir);
            }
            else
            {
                // Files at every depth under the directory are deleted, while the subdirectories
                // themselves stay.
                var files = Directory.GetFiles(_responseCacheDir, "*", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; ++i)
                {
                    File.Delete(files[i]);
                }
            }

            _sourceQueue = new List<FileCacheHandlerRecord>();

            var remoteFiles = sourceHandler.GetAll();
            // These subscriptions last for the object's lifetime; nothing in this class removes
            // them.
            sourceHandler.Added += RemoteHandler_Added;
            sourceHandler.Changed += RemoteHandler_Changed;
            sourceHandler.Removed += RemoteHandler_Removed;

            _workerThreads = new List<Thread>();
            _activeRecords = new List<FileCacheHandlerRecord>();
        }

        public event Action SyncStarted;
        public event Action<float> SyncProgress;
        public event Action SyncFailed;
        public event Action SyncFinished;
        public event Action<string> SyncLog;

        /// <summary>
        /// Skips records without a path and queues the rest only when the destination has no record
        /// for the fileID or holds a different revID; resumeContinuousSync is passed on so
        /// AddToQueue can restart workers.
        /// </summary>
        private void QueueIfOutOfDateLocally(FileCacheHandlerRecord remoteFile, bool resumeContinuousSync)
        {
            if (remoteFile.path != null)
            {
                FileCacheHandlerRecord? localFile = localHandler.Get(remoteFile.fileID);

                if (!localFile.HasValue || localFile.Value.revID != remoteFile.revID)
                {
                    AddToQueue(remoteFile, resumeContinuousSync);
                }
            }
        }

        /// <summary>
        /// Ignored while a sync is active. The compare runs under the lock, so change events
        /// arriving meanwhile wait until the initial queue is built.
        /// </summary>
        public void Sync(SyncParams parameters)
        {
            if (!IsSyncActive)
            {
                _syncParams = parameters;

                lock (this)
                {
                    DoInitialCompare();
                }

                BeginSync();
            }
        }

        private void BeginSync()
        {
            bytesSynced = 0;
            // Progress restarts at zero bytes synced, out of the bytes now queued or in flight.
            lock (this) bytesToSync = _sourceQueue.Concat(_activeRecords).Sum(f => f.bytecount);
            // filesToSync is reset to the queue length, so records already in flight count toward
            // bytes but not toward files.
            filesToSync = _sourceQueue.Count;

            // Workers start only when there is queued work; with an empty queue SyncStarted is
            // followed straight away by SyncFinished.
            if (_sourceQueue.Count > 0)
            {
                StartWorkers();
            }

            if (SyncStarted != null)
            {
                SyncStarted();
            }
            if (filesToSync == 0 && SyncFinished != null)
            {
                SyncFinished();
            }
        }

        public void CancelSync()
        {
            // A cancelled continuous sync is not resumed by later remote changes.
            _syncParams = null;
            if (IsSyncActive)
            {
                FinishSync();
            }
        }

        /// <summary>
        /// Active records go back to the front of the queue so a later run retries them. Inserting
        /// each at index 0 reverses their order: active [A, B] becomes queue [B, A, ...]. Clearing
        /// _activeRecords also releases workers waiting on those records.
        /// </summary>
        private void FinishSync()
        {
            lock (this)
            {
                StopWorkers();

                for (var i = 0; i < _activeRecords.Count; ++i)
                {
                    _sourceQueue.Insert(0, _activeRecords[i]);
                }
                _activeRecords.Clear();
            }

            if (SyncFinished != null)
            {
                SyncFinished();
            }
        }

        public bool IsSyncActive
        {
            get
            {
                bool active = false;
                lock (this)
                {
                    // Active only while workers exist and records are still queued, so this turns
                    // false once a worker takes the last record, even though that record may still
                    // be in flight.
                    active = _workerThreads != null && _workerThreads.Count > 0 && _sourceQueue.Count > 0;
                }
                return active;
            }
        }

        public float SyncPercentComplete
        {
            get
            {
                // Guards the division; e.g. 250 of 1000 bytes synced gives 100 * 0.25 = 25.
                if (bytesToSync == 0)
                {
                    return 0;
                }
                return 100f * (1f * (float)bytesSynced / (float)bytesToSync);
            }
        }


        private void DoInitialCompare()
        {
            var remoteRecords = remoteHandler.GetAll().ToDictionary(r => r.fileID, r => r);
            var localRecords = localHandler.GetAll().ToDictionary(r => r.fileID, r => r);

            // Keyed by fileID, so duplicate IDs from either handler make ToDictionary throw. As in
            // QueueIfOutOfDateLocally, records with a null path are never queued.
            var downloadFiles = remoteRecords.Where(kvp => kvp.Value.path != null && (!localRecords.ContainsKey(kvp.Key) || localRecords[kvp.Key].revID != kvp.Value.revID)).Select(kvp => kvp.Value).ToArray();
            // Destination records whose fileID the source no longer has are removed right away
            // rather than queued.
            var cleanupFiles = localRecords.Where(kvp => !remoteRecords.ContainsKey(kvp.Key)).Select(kvp => kvp.Value).ToArray();

            for (int i = 0; i < downloadFiles.Length; ++i)
            {
                // Passing false means queuing here never restarts workers; Sync calls BeginSync
                // afterwards.
                AddToQueue(downloadFiles[i], false);
            }

            for (int i = 0; i < cleanupFiles.Length; ++i)
            {
                localHandler.Remove(cleanupFiles[i].fileID);
            }
        }

        /// <summary>
        /// Keeps at most one queued record per fileID. FileCacheHandlerRecord is a value type and
        /// FirstOrDefault returns a default record when nothing matches, so a match is confirmed by
        /// comparing fileID.
        /// </summary>
        private void AddToQueue(FileCacheHandlerRecord remoteFile, bool resumeContinuousSync)
        {
            lock (this)
            {
                FileCacheHandlerRecord queued = _sourceQueue.FirstOrDefault(f => f.fileID == remoteFile.fileID);

                // An older queued record is replaced: its bytes come off the total and the new
                // record goes to the back. filesToSync stays the same because the number of files
                // has not changed.
                if (queued.fileID == remoteFile.fileID)
                {
                    bytesToSync -= queued.bytecount;
                    _sourceQueue.Remove(queued);
                }
                else 
                {
                    queued = _activeRecords.FirstOrDefault(f => f.fileID == remoteFile.fileID);
                    // A record with the same fileID and revID already in flight is dropped; a
                    // different revID of an in-flight file is queued again and counted as a new
                    // file.
                    if (queued.fileID == remoteFile.fileID && queued.revID == remoteFile.revID)
                    {
                        return;
                    }
                    ++filesToSync;
                }

                bytesToSync += remoteFile.bytecount;
                _sourceQueue.Add(remoteFile);

                // BeginSync runs inside this lock, which Monitor lets the same thread re-enter. It
                // recomputes bytesToSync and filesToSync from the lists, replacing the adjustments
                // above.
                if (resumeContinuousSync)
                {
                    BeginSync();
                }
            }
        }

        private void RemoteHandler_Added(FileCacheHandlerRecord remoteRecord)
        {
            // Workers resume only when no sync is active and the last Sync asked for continuous
            // mode; otherwise the record waits in the queue for the next Sync.
            QueueIfOutOfDateLocally(remoteRecord, !IsSyncActive && _syncParams != null && _syncParams.IsContinuous);
        }

        private void RemoteHandler_Changed(FileCacheHandlerRecord remoteRecord)
        {
            QueueIfOutOfDateLocally(remoteRecord, !IsSyncActive && _syncParams != null && _syncParams.IsContinuous);
        }

        private void RemoteHandler_Removed(FileCacheHandlerRecord remoteRecord)
        {
            // The removal reaches the destination at once, whether or not a sync is running, and
            // leaves any queued copy of the record in place.
            localHandler.Remove(remoteRecord.fileID);
        }

        private void StartWorkers()
        {
            // Clearing the list makes running workers leave their loop at the next check; they are
            // never joined or aborted. The list is filled under the lock, so a first worker that
            // finishes the sync at once cannot clear it halfway and leave the rest running.
            lock (this)
            {
                StopWorkers();

                while (_workerThreads.Count < maxWorkers)
                {
                    var thr = new Thread(DoWork);
                    // With maxWorkers at 3, the names run from "FileSyncer worker 1" to
                    // "FileSyncer worker 3".
                    thr.Name = "FileSyncer worker " + (_workerThreads.Count + 1);
                    _workerThreads.Add(thr);
                    thr.Start();
                }
            }
        }

        private void StopWorkers()
        {
            if (_workerThreads != null)
            {
                // Workers see the change at their next check in DoWork. This method takes no lock
                // itself, and both of its callers already hold it.
                _workerThreads.Clear();
            }
        }

        /// <summary>
        /// Each worker handles one record at a time. It polls the queue every 100 ms, moves the
        /// record it takes into _activeRecords and starts a copy or download whose callback ends in
        /// taskFinished. It then waits in 30 ms steps until that record leaves _activeRecords.
        /// </summary>
        private void DoWork()
        {
            while (true)
            {
                FileCacheHandlerRecord? remoteFile = null;
                lock (this)
                {
                    // This check runs on every iteration, so a cleared or refilled _workerThreads
                    // list stops this thread even when work is still queued.
                    if (_workerThreads == null || !_workerThreads.Contains(Thread.CurrentThread))
                    {
                        break;
                    }

                    if (_sourceQueue.Count > 0)
                    {
                        remoteFile = _sourceQueue[0];
                        _sourceQueue.RemoveAt(0);
                    }
                }

                if (!remoteFile.HasValue)
                {
                    Thread.Sleep(100);
                    continue;
                }

                lock (this)
                {
                    _activeRecords.Add(remoteFile.Value);
                }

                // A path that exists on this machine is handed straight to the destination; any
                // other path is requested over the network.
                if (System.IO.File.Exists(remoteFile.Value.path))
                {
                    // local file, so just copy it
                    FileCacheHandlerRecord record = remoteFile.Value;
                    localHandler.Put(record.path, record.fileID, record.revID, delegate(bool success) {
                        taskFinished(remoteFile.Value, success);
                    });
                }
                else
                {
                    // remote file, so download it
                    if (SyncLog != null)
                    {
                        SyncLog("About to download file " + remoteFile.Value.path.Replace(" ", "%20"));
                    }
                    // The temporary name is a GUID plus the extension without its dot, e.g.
                    // "a/b.png" becomes "<guid>.download.png"; FileMode.CreateNew throws if that
                    // file already exists.
                    var downloadDest = Path.Combine(_responseCacheDir, Guid.NewGuid().ToString() + ".download." + Path.GetExtension(remoteFile.Value.path).Replace(".", string.Empty));
                    var fs = new FileStream(downloadDest, FileMode.CreateNew);
                    AsyncRequest.Get(remoteFile.Value.path.Replace(" ", "%20"), fs, delegate(Stream s, long byteCount, string msg)
                    {
                        s.Close();

                        // A record bytecount of 0 accepts any downloaded size; otherwise a size
                        // mismatch fails the record. The temporary file is deleted only after the
                        // destination's Put reports back.
                        if (byteCount == remoteFile.Value.bytecount || remoteFile.Value.bytecount == 0)
                        {
                            localHandler.Put(downloadDest, remoteFile.Value.fileID, remoteFile.Value.revID, delegate(bool success)
                            {
                                taskFinished(remoteFile.Value, success);
                                File.Delete(downloadDest);
                            });
                        }
                        else
                        {
                            taskFinished(remoteFile.Value, false);
                            File.Delete(downloadDest);
                        }
                    });
                }

                // wait till this task is finished
                bool stillActive = false;
                // The wait ends when taskFinished removes the record or FinishSync clears
                // _activeRecords; the next iteration then checks whether this worker should stop.
                do
                {
                    lock (this)
                    {
                        stillActive = _activeRecords.Contains(remoteFile.Value);
                    }
                    if (stillActive)
                    {
                        Thread.Sleep(30);
                    }
                } while (stillActive);
            }
        }

        /// <summary>
        /// Called from copy and download callbacks, possibly on other threads. A failed record
        /// still adds its bytecount to bytesSynced, and failure only changes the log text.
        /// </summary>
        private void taskFinished(FileCacheHandlerRecord record, bool success)
        {
            bool finished = false;
            lock (this)
            {
                _activeRecords.Remove(record);
                bytesSynced += record.bytecount;
                if (_activeRecords.Count == 0 && _sourceQueue.Count == 0)
                {
                    if (SyncLog != null)
                    {
                        if (success)
                        {
                            SyncLog("(Finished syncing files) Downloaded file " + record.fileID + "__" + record.revID);
                        }
                        else
                        {
                            SyncLog("(Finished syncing files) Failed to download file " + record.fileID + "__" + record.revID);
                        }
                    }
                    finished = true;
                }
                else if (SyncLog != null)
                {
                    if (success)
                    {
                        // The remaining size is shown in units of 1000 bytes, e.g. 1500 bytes left
                        // gives 1.5 kb.
                        SyncLog("(Files remaining to sync: " + (_activeRecords.Count + _sourceQueue.Count) + " - " + (bytesToSync - bytesSynced) / 1000f + " kb) Downloaded file " + record.fileID + "__" + record.revID + " : ");
                    }
                    else
                    {
                        SyncLog("(Files remaining to sync: " + (_activeRecords.Count + _sourceQueue.Count) + " - " + (bytesToSync - bytesSynced) / 1000f + " kb) Failed to download file " + record.fileID + "__" + record.revID + " : ");
                    }
                }
            }
            if (SyncProgress != null)
            {
                SyncProgress(this.SyncPercentComplete);
            }

            // FinishSync runs after the lock is released and after the progress event, so
            // listeners see the final percentage before SyncFinished.
            if (finished)
            {
                FinishSync();
            }
        }
    }
}
