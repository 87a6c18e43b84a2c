/*
 * Keeps an in-memory index, keyed by file ID, of cached files under one or more root directories,
 * each file named "<fileID>__<revID>.<ext>" inside a subfolder named after its extension. The
 * constructor trims the roots, creates the writable ones, scans them all to build the index, and
 * only then attaches watchers to roots that ask for events. Put and PutBytes place a file in the
 * first writable root, drop any earlier record for that ID and raise Added or Changed, while
 * Remove deletes the file and raises Removed. After construction every index access locks the
 * dictionary, because watcher callbacks arrive on other threads and call back into Put and Remove.
 */
using ContentEngine.Core;
using ContentEngine.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentEngine.App
{
    public class FileSystemFileCacheHandler : IFileCacheHandler
    {
        /// <summary>
        /// One root directory. A ReadOnly root is never created and never picked by GeneratePath,
        /// and Put or PutBytes throw when their target falls under it. ManualPaths, when not null,
        /// replaces the recursive scan at startup with exactly that list of files.
        /// </summary>
        public class SourceDirectory
        {
            public string DirectoryPath;
            public bool ReadOnly;
            public bool ListenForEvents;
            public string[] ManualPaths;
        }

        /// <summary>
        /// Holds the caller's own SourceDirectory objects, whose DirectoryPath the constructor
        /// rewrites; array order decides which writable root receives new files and which root a
        /// path is matched against.
        /// </summary>
        public SourceDirectory[] SourceDirs            { get; private set; }
        // Locked on every use: the watchers and the file syncer's workers call in on other threads.
        private Dictionary<Guid, FileCacheHandlerRecord> _existingFiles;
        private List<FileSystemWatcher> _fsWatchers;

        /// <summary>
        /// The steps run in this order for three reasons: GeneratePath and the prefix checks need
        /// the trimmed paths, and RegisterAllExistingFiles needs the dictionary to exist already.
        /// The watcher handlers lock and read that dictionary, so the watchers come last.
        /// </summary>
        public FileSystemFileCacheHandler(params SourceDirectory[] rootDirectories)
        {
            SourceDirs = rootDirectories;

            for (int i = 0; i < rootDirectories.Length; ++i)
            {
                // The stored path loses its trailing separator, so a root passed as "C:/cache/"
                // or "C:/cache" becomes "C:/cache".
                rootDirectories[i].DirectoryPath = rootDirectories[i].DirectoryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // Read-only roots are left as found, so a read-only root without ManualPaths must
                // already exist, or Directory.GetFiles in RegisterAllExistingFiles throws.
                if (!rootDirectories[i].ReadOnly)
                {
                    if (!Directory.Exists(rootDirectories[i].DirectoryPath))
                    {
                        Directory.CreateDirectory(rootDirectories[i].DirectoryPath);
                    }
                }
            }

            _existingFiles = new Dictionary<Guid, FileCacheHandlerRecord>();

            RegisterAllExistingFiles();

            _fsWatchers = new List<System.IO.FileSystemWatcher>();
            for (int i = 0; i < rootDirectories.Length; ++i)
            {
                if (rootDirectories[i].ListenForEvents)
                {
                    FileSystemWatcher fsw = new FileSystemWatcher(rootDirectories[i].DirectoryPath);
                    fsw.EnableRaisingEvents = true;
                    fsw.IncludeSubdirectories = true;
                    fsw.Created += _fsWatcher_Created;
                    fsw.Renamed += _fsWatcher_Renamed;
                    fsw.Deleted += _fsWatcher_Deleted;
                    _fsWatchers.Add(fsw);
                }
            }
        }

        ~FileSystemFileCacheHandler()
        {
            // The list is null when the constructor threw before making it.
            for (int i = 0; _fsWatchers != null && i < _fsWatchers.Count; ++i)
            {
                _fsWatchers[i].Created -= _fsWatcher_Created;
                _fsWatchers[i].Renamed -= _fsWatcher_Renamed;
                _fsWatchers[i].Deleted -= _fsWatcher_Deleted;
            }
            _fsWatchers = null;
        }

        /// <summary>
        /// Fills the index without locking, which holds only because it runs inside the constructor
        /// before any watcher exists. Names that don't parse are skipped. When one file ID appears
        /// more than once, the file with the latest last-write time wins and a tie keeps the first
        /// found: F__R1 written at 10:00 and F__R2 written at 11:00 leave R2 indexed in either scan
        /// order.
        /// </summary>
        private void RegisterAllExistingFiles()
        {
            for (int j = 0; j < SourceDirs.Length; ++j)
            {
                var paths = (SourceDirs[j].ManualPaths == null) ? Directory.GetFiles(SourceDirs[j].DirectoryPath, "*", SearchOption.AllDirectories)
                                                                : SourceDirs[j].ManualPaths;

                for (int i = 0; i < paths.Length; ++i)
                {
                    var record = FileRecordFromPath(paths[i]);
                    if (record.HasValue)
                    {
                        if (_existingFiles.ContainsKey(record.Value.fileID) && (_existingFiles[record.Value.fileID].updateTimeUTC >= record.Value.updateTimeUTC))
                        {
                            continue;
                        }
                        _existingFiles[record.Value.fileID] = record.Value;
                    }
                }
            }
        }


        #region IFileCacheHandler
        public event Action<FileCacheHandlerRecord> Added;
        public event Action<FileCacheHandlerRecord> Changed;
        public event Action<FileCacheHandlerRecord> Removed;

        /// <summary>
        /// Returns a copied array of the record values taken under the lock, so later changes to
        /// the index don't show in it.
        /// </summary>
        public IList<FileCacheHandlerRecord> GetAll()
        {
            lock (_existingFiles)
            {
                return new List<FileCacheHandlerRecord>(_existingFiles.Values).ToArray();
            }
        }

        /// <summary>
        /// Records are a value type, so the caller gets a copy; null means the ID is not indexed.
        /// </summary>
        public FileCacheHandlerRecord?  Get(Guid fileID)
        {
            lock (_existingFiles)
            {
                if (_existingFiles.ContainsKey(fileID))
                {
                    return _existingFiles[fileID];
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns null when the ID is unknown or its file is gone from disk; the whole file is
        /// read while the lock is held, so other index users wait for it.
        /// </summary>
        public byte[]                   GetBytes(Guid fileID)
        {
            lock (_existingFiles)
            {
                if (_existingFiles.ContainsKey(fileID))
                {
                    FileCacheHandlerRecord rec = _existingFiles[fileID];
                    if( File.Exists(rec.path) )
                    {
                        return File.ReadAllBytes(rec.path);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The target keeps the source's extension without its dot. A source "photo.JPG" with IDs F
        /// and R and first writable root "C:\cache" goes to "C:\cache\JPG\F__R.JPG", with ".JPG" as
        /// the record's extension.
        /// </summary>
        public void             Put(string sourcePath, Guid fileID, Guid revID, Action<bool> callback)
        {
            var absExtension = Path.GetExtension(sourcePath).Replace(".", string.Empty);
            string absOutPath = GeneratePath(absExtension, fileID, revID);

            var destDir = Path.GetDirectoryName(absOutPath);

            // Does any cache support this path
            for (int i = 0; i < SourceDirs.Length; ++i)
            {
                // The first root whose path is a string prefix of the target decides whether the
                // write may go ahead.
                if (absOutPath.StartsWith(SourceDirs[i].DirectoryPath))
                {
                    if (SourceDirs[i].ReadOnly)
                    {
                        throw new Exception("Can't write to a read-only FileCacheHandler. (" + absOutPath + ")");
                    }
                    break;
                }
            }

            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            lock (_existingFiles)
            {
                bool isChanged = false;

                // When the source already is the target path, as when a watcher handler
                // re-registers a file in place, nothing is removed or copied and Added follows.
                // Otherwise the public Remove deletes the old record's file and raises Removed
                // before the copy.
                if (sourcePath != absOutPath)
                {
                    isChanged = this.Remove(fileID);
                    File.Copy(sourcePath, absOutPath);
                }

                var fi = new FileInfo(absOutPath);

                var rec = new FileCacheHandlerRecord
                {
                    fileID = fileID,
                    revID = revID,
                    path = absOutPath,
                    bytecount = fi.Length,
                    updateTimeUTC = fi.LastWriteTimeUtc,
                    extension = Path.GetExtension(absOutPath)
                };

                _existingFiles[fileID] = rec;
                // Events are raised while the lock is held; the lock is reentrant, so a handler on
                // this thread may call back in while other threads wait. A replaced record raises
                // Changed, but with no Changed subscriber the else branch raises Added instead.
                if (isChanged && null != Changed)
                {
                    Changed(rec);
                }
                else if (null != Added)
                {
                    Added(rec);
                }
            }
            
            // The callback only ever receives true; a failure surfaces as an exception thrown
            // before this point.
            if(null != callback)
            {
                callback(true);
            }
        }

        public void             PutBytes(byte[] data, string extension, Guid fileID, Guid revID, Action<bool> callback)
        {
            // The extension may come with or without its dot: ".png" and "png" both give a "png"
            // subfolder and a file "F__R.png".
            var absExtension = extension.Replace(".", string.Empty);
            string absOutPath = GeneratePath(absExtension, fileID, revID);

            var destDir = Path.GetDirectoryName(absOutPath);

            // Does any cache support this path
            for (int i = 0; i < SourceDirs.Length; ++i)
            {
                if (absOutPath.StartsWith(SourceDirs[i].DirectoryPath))
                {
                    if (SourceDirs[i].ReadOnly)
                    {
                        throw new Exception("Can't write to a read-only FileCacheHandler.");
                    }
                    break;
                }
            }

            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }
            
            lock (_existingFiles)
            {
                // Unlike Put, the earlier record is dropped without raising Removed, so a
                // replacement raises only Changed (or Added when Changed has no subscriber), and a
                // first write raises Added.
                bool isChanged = this.Remove(fileID, false);
                File.WriteAllBytes(absOutPath, data);

                var fi = new FileInfo(absOutPath);

                var rec = new FileCacheHandlerRecord
                {
                    fileID = fileID,
                    revID = revID,
                    path = absOutPath,
                    extension = fi.Extension,
                    bytecount = fi.Length,
                    updateTimeUTC = fi.LastWriteTimeUtc
                };

                _existingFiles[fileID] = rec;
                if (isChanged && null != Changed)
                {
                    Changed(rec);
                }
                else if (null != Added)
                {
                    Added(rec);
                }
            }

            if (null != callback)
            {
                callback(true);
            }
        }

        public bool             Remove(Guid fileID)
        {
            return Remove(fileID, true);
        }

        /// <summary>
        /// Deletes the file if it still exists and drops the entry even when the file is already
        /// gone, returning true; an unknown ID returns false. PutBytes passes false to keep Removed
        /// quiet.
        /// </summary>
        private bool Remove(Guid fileID, bool raiseEvents)
        {
            lock (_existingFiles)
            {
                if (_existingFiles.ContainsKey(fileID))
                {
                    var rec = _existingFiles[fileID];
                    if(File.Exists(rec.path))
                    {
                        File.Delete(rec.path);
                    }
                    _existingFiles.Remove(fileID);

                    if(raiseEvents && (null != Removed))
                    {
                        Removed(rec);
                    }
                    return true;
                }
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Matches the path against the roots by string prefix, then splits the file name without
        /// extension at "__" into exactly two Guid strings; a second "__" gives three parts and is
        /// rejected. Any exception from Guid parsing or FileInfo is swallowed and the next root is
        /// tried, so null means the path is not a cache file under any root.
        /// </summary>
        private FileCacheHandlerRecord? FileRecordFromPath(string fullPath)
        {
            for (int i = 0; i < SourceDirs.Length; ++i)
            {
                if (fullPath.StartsWith(SourceDirs[i].DirectoryPath))
                {
                    string relativePath = Path.GetDirectoryName(fullPath);
                    var fileName = Path.GetFileNameWithoutExtension(fullPath);

                    if (fileName.Contains("__"))
                    {
                        var subFileNames = fileName.Split(new string[] { "__" }, StringSplitOptions.None);
                        if (subFileNames.Length == 2)
                        {
                            try
                            {
                                var fi = new FileInfo(fullPath);

                                return new FileCacheHandlerRecord
                                {
                                    path = fullPath,
                                    extension = fi.Extension,
                                    fileID = new System.Guid(subFileNames[0]),
                                    revID = new System.Guid(subFileNames[1]),
                                    bytecount = fi.Length,
                                    updateTimeUTC = fi.LastWriteTimeUtc,
                                };
                            }
                            catch { }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Targets the first writable root, with a subfolder named after the extension; returns
        /// null when every root is read-only.
        /// </summary>
        private string GeneratePath(string fileExtensionWithoutDot, Guid fileID, Guid revID)
        {
            for (int i = 0; i < SourceDirs.Length; ++i)
            {
                if (!SourceDirs[i].ReadOnly)
                {
                    string dir = System.IO.Path.Combine(SourceDirs[i].DirectoryPath, fileExtensionWithoutDot);
                    return System.IO.Path.Combine(dir, fileID.ToString() + "__" + revID.ToString() + "." + fileExtensionWithoutDot);
                }
            }
            return null;
        }

        /// <summary>
        /// Runs on a watcher thread. For a known ID at a new path, Put re-indexes the file in place
        /// when that path is the generated one; otherwise it deletes the old file and copies this
        /// one to the generated location.
        /// </summary>
        private void _fsWatcher_Created(object sender, System.IO.FileSystemEventArgs e)
        {
            lock (_existingFiles)
            {
                var rec = FileRecordFromPath(e.FullPath);
                if (rec.HasValue)
                {
                    // Only files whose fileID is already known are re-registered; new IDs seen by the
                    // watcher are ignored, and so is a file already registered, such as one just put.
                    if (_existingFiles.ContainsKey(rec.Value.fileID) && _existingFiles[rec.Value.fileID].path != e.FullPath)
                    {
                        Put(rec.Value.path, rec.Value.fileID, rec.Value.revID, null);
                    }
                }
            }
        }

        /// <summary>
        /// Only the new name is examined; unlike the Created handler, a known ID is put again even
        /// when the new name already is its indexed path.
        /// </summary>
        private void _fsWatcher_Renamed(object sender, System.IO.RenamedEventArgs e)
        {
            lock (_existingFiles)
            {
                var rec = FileRecordFromPath(e.FullPath);
                if (rec.HasValue)
                {
                    if (_existingFiles.ContainsKey(rec.Value.fileID))
                    {
                        Put(rec.Value.path, rec.Value.fileID, rec.Value.revID, null);
                    }
                }
            }
        }
        
        /// <summary>
        /// The entry is removed only when the deleted path is the one indexed for that ID, so
        /// deleting another revision's file leaves the current record alone.
        /// </summary>
        private void _fsWatcher_Deleted(object sender, System.IO.FileSystemEventArgs e)
        {
            lock (_existingFiles)
            {
                var rec = FileRecordFromPath(e.FullPath);
                if (rec.HasValue)
                {
                    if (_existingFiles.ContainsKey(rec.Value.fileID))
                    {
                        if (_existingFiles[rec.Value.fileID].path == e.FullPath)
                        {
                            Remove(rec.Value.fileID);
                        }
                    }
                }
            }
        }
    }
}
