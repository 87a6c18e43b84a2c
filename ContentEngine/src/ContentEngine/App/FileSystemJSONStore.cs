/*
 * Persists each item as its own JSON file named by its UID, in a subfolder named after the UID's
 * first character, through a replaceable IFileHandler. Open must run before Load, Find, Save or
 * Delete, because it builds the set of known IDs that all of them consult. Save adds a "$type"
 * property holding type and assembly name, and Find reads it back to choose the concrete type to
 * deserialize. The known-ID set changes only through Open, Save and Delete, so files added or
 * removed on disk afterwards go unseen until Open runs again.
 */
using ContentEngine.Core;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Helpers;
using ContentEngine.JsonNetHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentEngine.App
{

    /*
        FileSystemJSONStore (implements IStore<IPoco, Guid>)
        
        FileSystemJSONStore is an IStore that serializes assets as JSON files on disk.
        It's rooted in the directory passed to its constructor. Within this root, all
        JSON files will have the form guid.json. 
        
        The class uses a FileHandler to make the actual file system calls. 
        Besides reading and writing files, it crawls the directory for files.
    */


    public class FileSystemJSONStore : IStore<IPoco, Guid>
    {
        /// <summary>
        /// IDs with a Guid-named file found by the crawl or written by Save; Find and Delete skip
        /// any ID not in it.
        /// </summary>
        private HashSet<Guid> validGuids;

        IFileHandler handler;

        public FileSystemJSONStore(string rootPath)
        {
            this.handler = new DefaultFileHandler(rootPath);
        }

        public FileSystemJSONStore(IFileHandler handler)
        {
            this.handler = handler;
        }

        /// <summary>
        /// Paths given to Get, Put, the stream methods and Delete are relative to the store root,
        /// as built by GuidToPath. GetExistingPaths may return any form, since only each file's
        /// name and extension are read.
        /// </summary>
        public interface IFileHandler
        {
            string[] GetExistingPaths();
            string Get(string path);
            Stream GetReadStream(string path);
            void Put(string path, string text);
            Stream GetWriteStream(string path);
            void Delete(string path);
        }

        public class DefaultFileHandler : IFileHandler
        {
            string rootPath;
            public DefaultFileHandler(string rootPath)
            {
                this.rootPath = rootPath;
            }

            public Stream GetReadStream(string path)
            {
                return File.OpenRead(Path.Combine(rootPath, path));
            }

            public string Get(string path)
            {
                return File.ReadAllText(Path.Combine(rootPath, path));
            }

            public string[] GetExistingPaths()
            {
                return Directory.GetFiles(rootPath, "*", SearchOption.AllDirectories);
            }

            /// <summary>
            /// File.Create truncates an existing file, so each save replaces the earlier content
            /// entirely.
            /// </summary>
            public Stream GetWriteStream(string path)
            {
                string destPath = Path.Combine(rootPath, path);
                string destDir = Path.GetDirectoryName(destPath);

                if( !Directory.Exists(destDir) )
                {
                    Directory.CreateDirectory(destDir);
                }

                return File.Create(destPath);
            }

            public void Put(string path, string text)
            {
                string destPath = Path.Combine(rootPath, path);
                string destDir = Path.GetDirectoryName(destPath);

                if( !Directory.Exists(destDir) )
                {
                    Directory.CreateDirectory(destDir);
                }

                File.WriteAllText(destPath, text);
            }

            public void Delete(string path)
            {
                File.Delete(Path.Combine(rootPath, path));
            }
        }


        #region IStore

        public event Action<IList<Guid>> ItemsAddedExternally;
        public event Action<IList<Guid>> ItemsChangedExternally;
        public event Action<IList<Guid>> ItemsDeletedExternally;
        
        /// <summary>
        /// Opens the file store, enumerating existing files on disk in the rootPath directory.
        /// </summary>
        public void Open()
        {
            CrawlForFiles();
            Log.Write("FileSystemJSONStore: Found " + validGuids.Count + " valid files in json store.", Log.Level.VERBOSE);
        }

        /// <summary>
        /// Closes the file store; irrelevant for a filestore.
        /// </summary>
        public void Close()
        {   
        }

        /// <summary>
        /// Asks Find for every known ID; files that fail to parse or whose type doesn't resolve are
        /// left out, so the result can be shorter than the set.
        /// </summary>
        public IList<ContentEngine.Core.Interfaces.IPoco> Load()
        {
            return Find(System.Linq.Enumerable.ToArray(validGuids));
        }

        /// <summary>
        /// Finds the objects associated with the identifiers passed
        /// </summary>
        /// <param name="identifiers">The list of Guids to load.</param>
        /// <returns>List of IPoco objects.</returns>
        public IList<IPoco> Find(IList<Guid> identifiers)
        {
            List<IPoco> objects = new List<IPoco>();

            // Unknown IDs are skipped without a log entry, results follow the order of
            // identifiers, and an ID listed twice is loaded twice.
            foreach (var guid in identifiers)
            {
                if (validGuids.Contains(guid))
                {
                    using (var sReader = new StreamReader(handler.GetReadStream(this.GuidToPath(guid))))
                    {
                        using (var jReader = new JsonTextReader(sReader))
                        {
                            Log.Write("FileSystemJSONStore: Deserializing " + GuidToPath(guid), Log.Level.VERBOSE);
                            // A file whose top-level JSON is not an object, or that is empty or
                            // malformed, is logged and skipped.
                            JObject jObj = null;
                            try
                            {
                                jObj = JToken.ReadFrom(jReader) as JObject;
                            }
                            catch (JsonReaderException) { }

                            if (jObj != null)
                            {
                                IPoco item = JObjectToIPoco(jObj);
                                if (item != null)
                                {
                                    objects.Add(item);
                                }
                            }
                            else
                            {
                                Log.Write("FileSystemJSONStore: Failed to deserialize " + GuidToPath(guid), Log.Level.VERBOSE);
                            }

                        }
                    }
                }
            }
            return objects;
        }

        /// <summary>
        /// Saves the passed items to disk, overwriting any identical IPoco found.
        /// </summary>
        /// <param name="items">The objects to persist.</param>
        public void Save(IList<IPoco> items)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                IPoco item = items[i];

                // Each item goes to its own path, and its ID joins the known set only after the
                // write completes without throwing.
                using (var sWriter = new StreamWriter(handler.GetWriteStream(GuidToPath(item.UID))))
                {
                    using (var jWriter = new JsonTextWriter(sWriter))
                    {
                        JObject jObj = JObject.FromObject(item, Json.Serializer);

                        string typeSignature = item.GetType().AssemblyQualifiedName;
                        typeSignature = typeSignature.Substring(0, typeSignature.IndexOf(", Version"));
                        // Set after FromObject, so it replaces any "$type" property the serializer
                        // already produced.
                        jObj["$type"] = JToken.FromObject(typeSignature);

                        Json.Serializer.Serialize(jWriter, jObj);

                        if (!validGuids.Contains(item.UID))
                        {
                            validGuids.Add(item.UID);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Deletes the files associated with the identifiers passed.
        /// </summary>
        /// <param name="identifiers">The list of Guids to delete.</param>
        public void Delete(IList<Guid> identifiers)
        {
            // Unknown IDs are skipped; the file is deleted before the ID leaves the set, so if the
            // handler throws, the ID stays known.
            for (int i = 0; i < identifiers.Count; ++i)
            {
                Guid guid = identifiers[i];
                if (validGuids.Contains(guid))
                {
                    handler.Delete(GuidToPath(guid));
                    validGuids.Remove(guid);
                }
            }
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Crawls the filesystem for valid files (those matching the form guid.json)
        /// </summary>
        private void CrawlForFiles()
        {
            // Rebuilds the set from scratch on each Open, so IDs whose files vanished since the
            // last Open are dropped.
            validGuids = new HashSet<Guid>();

            string[] jsonPaths = handler.GetExistingPaths();

            for (int i = 0; i < jsonPaths.Length; ++i)
            {
                Guid? result = this.PathToGuid(jsonPaths[i]);
                if (result != null)
                {
                    validGuids.Add((Guid)result);
                }
            }
        }

        /// <summary>
        /// For example, 0f8fad5b-d9cb-469f-a165-70867728950e maps to
        /// "0/0f8fad5b-d9cb-469f-a165-70867728950e.json" with the platform separator, since
        /// Guid.ToString gives the lowercase hyphenated form.
        /// </summary>
        private string GuidToPath(Guid g)
        {
            string guidString = g.ToString();
            string subdir = guidString.Substring(0, 1);

            return Path.Combine(subdir, guidString + ".json");
        }

        /// <summary>
        /// Accepts only an extension of exactly ".json", compared case-sensitively, and a name that
        /// parses as a Guid; "notes.json" or "x.JSON" yield null.
        /// </summary>
        private Guid? PathToGuid(string path)
        {
            string fileName = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);

            if (ext != ".json")
            {
                return null;
            }

            if (ext == ".json")
            {
                try
                {
                    return new Guid(fileName);
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Deserializes a JObject into a dynamically dispatched IPoco.
        /// </summary>
        /// <param name="jObj">The JObject to deserialize.</param>
        /// <returns>An IPoco object</returns>
        private IPoco JObjectToIPoco(JObject jObj)
        {
            // Splits the stored "$type" on commas: the first part is the type name, and the
            // trimmed second part is the assembly name, or null when there is no comma. If the
            // type can't be resolved or deserialization throws, the reason is logged and null is
            // returned, and Find drops the item.
            string typeString = (string)jObj["$type"];
            string[] typeNameForParse = typeString.Split(',');

            Type itemType = TypeUtility.GetUniquePocoTypeByName(typeNameForParse[0], ((typeNameForParse.Length > 1) ? typeNameForParse[1].Trim() : null)); 

            if (itemType != null)
            {

                try
                {
                    var item = Json.Serializer.Deserialize(new JTokenReader(jObj), itemType);

                    Log.Write("FileSystemJSONStore: Deserializer returned null for: " + jObj.ToString(), Log.Level.VERBOSE);
                    return (IPoco)item;
                }
                catch (Exception e)
                {
                    Log.Write("FileSystemJSONStore: Error deserializing json: " + e.ToString(), Log.Level.VERBOSE);
                    Log.Write("FileSystemJSONStore: Error details: " + e.Message + " - " + jObj.ToString(), Log.Level.VERBOSE);

                    return null;
                }
            }
            else
            {
                Log.Write("FileSystemJSONStore: Couldn't resolve type " + typeString.ToString(), Log.Level.VERBOSE);
                return null;
            }
        }

        #endregion
    }
}
