/*
 * Extension methods that turn content-engine assets into usable local data. They give localized
 * strings as TextMeshPro rich text, give local file paths only after checking them against the
 * file store, and give textures loaded from those files and cached by FileInfo UID. Other methods
 * map file extensions to asset types and create FileInfo records from raw bytes; CreateFromBytes
 * also creates the owning localizable asset. Each of these writes a local copy through CE.Files
 * and then uploads it to S3, and the upload callback either updates the records in CE.Data or
 * deletes them. GetPath is the shared check behind GetTexture and behind the duplicate detection
 * in CreateFromFile and CreateFromBytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ContentEngine.Core;
using ContentEngine.Core.Assets;
using ContentEngine.Core.Queries;
using ContentEngine.App;
using System.IO;
using ContentEngine.Core.References;
using ContentEngine.Core.Interfaces;
using FileInfo = ContentEngine.Core.Assets.FileInfo;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Velverix.AWS;

namespace ContentEngine.Unity {
    public static class AssetExtensions {
        /// <summary>
        /// Texture cache filled by GetTexture, keyed by the UID of the FileInfo the texture was
        /// read from; it is created on first use.
        /// </summary>
        private static ContentEngine.Core.Helpers.WeakRefDictionary<Guid, Texture2D> textureRefs;

		public static string GetLocalizedString(this ContentEngine.Core.Assets.TextAsset asset)
		{
			// Reads the text stored for CE.CurrentLang; a missing translation passes through
			// ToTextMeshPro as null.
			return AssetExtensions.ToTextMeshPro(asset[CE.CurrentLang]);
		}

		public static string GetLocalizedString(this ScalarReference<ContentEngine.Core.Assets.TextAsset> assetRef)
		{
			var asset = assetRef.Get();

			// A reference that resolves to nothing yields null rather than throwing.
			return asset != null ? AssetExtensions.ToTextMeshPro(asset[CE.CurrentLang]) : null;
		}

		private static string ToTextMeshPro(string input)
		{
			// Null input stays null, so callers can tell a missing string from an empty one.
			return input != null ? RichTextConverter.HTMLToTextMeshPro(input) : null;
		}

		public static string GetPath(this LocalizableAsset<ScalarReference<FileInfo>> asset)
        {
            // The current language may have no file reference at all, which gives null; so does a
            // reference that resolves to nothing.
            if (asset[CE.CurrentLang] != null)
            {
                var v = asset[CE.CurrentLang].Get();
                return v != null ? v.GetPath() : null;
            }

            return null;
        }

        public static string GetPath(this FileInfo fileInfo)
        {
            // The file store returns a nullable record; no record means the file was never stored
            // locally.
            var fileRecord = CE.Files.Get(fileInfo.UID);

            if (!fileRecord.HasValue)
            {
                Debug.LogWarning("FileHandler had no record for " + fileInfo.UID);
                return null;
            }

			// The stored revision must equal the FileInfo's Revision, so a local copy from an
			// older revision is treated as missing.
			if (fileRecord.Value.revID != fileInfo.Revision)
			{
				Debug.LogWarning("File " + fileInfo.UID + " has data that is out of date for this file record");
				return null;
			}

			// The persistentDataPath prefix is stripped before the existence check, so UnifiedIO
			// receives the part of the path below that folder, while the full stored path is what
			// gets returned.
			if (!UnifiedIO.File.Exists(fileRecord.Value.path.Replace(UnityEngine.Application.persistentDataPath, string.Empty)))
            {
                Debug.LogWarning("File " + fileInfo.UID + " had a path that did not point to a file: " + fileRecord.Value.path);
                return null;
			}

			return fileRecord.Value.path;
        }

        public static Texture2D GetTexture(this ImageAsset asset, string variantName = null)
        {
            // Lazy creation, so the cache exists only after the first texture request.
            if (textureRefs == null)
            {
                textureRefs = new ContentEngine.Core.Helpers.WeakRefDictionary<Guid, Texture2D>();
            }

            var fileRef = asset[CE.CurrentLang];

            // A null reference or an unresolved FileInfo both end the lookup with null.
            var fInfo = fileRef == null ? null : fileRef.Get();

            if (fInfo == null)
            {
                return null;
            }

            // Finds the variant by name, then the file that is tied to both this asset and that
            // variant by CID. If no such file exists, the current language's file is used.
            if (variantName != null)
            {
                // The first variant whose name matches exactly is used; if none matches, the
                // variant request is dropped without a warning and the language file is used.
                var v = CE.Data.GetAllOfType<Variant>().Where(p => p.Name == variantName).FirstOrDefault();

                if (v != null)
                {
                    // Files are matched to the asset and the variant by CID, not by UID.
                    var otherFile = CE.Data.GetAllOfType<FileInfo>()
                        .Where(f => f.Asset != null && f.Asset.CID == ContextualizationService.GetCID(asset) && f.Variant != null && f.Variant.CID == ContextualizationService.GetCID(v)).FirstOrDefault();

                    if (otherFile != null)
                    {
                        fInfo = otherFile;
                    } else
                    {
                        Debug.LogWarning("Request for asset variant " + variantName + " on " + asset.Name + " could not be found.");
                    }
                }
            }

            // A cached texture skips the disk read; a cached null or a non-texture entry counts as
            // a miss.
            var tRef = textureRefs.ContainsKey(fInfo.UID) && textureRefs[fInfo.UID] is Texture2D ? textureRefs[fInfo.UID] : null;

            if (tRef == null)
            {
                // Texture2D is a Unity object and is created only on the main thread, so off that
                // thread a cache miss returns null without loading or caching anything.
                if (RunOnMainThread.RunningOnMainThread)
                {
                    var path = GetPath(fInfo);

                    if (path != null)
                    {
                        var bytes = System.IO.File.ReadAllBytes(path);
                        // The 4x4 size is a placeholder; LoadImage resizes the texture to the
                        // decoded image.
                        tRef = new Texture2D(4, 4);
                        // A failed decode turns the result into null so that the warning below is
                        // logged.
                        if (!tRef.LoadImage(bytes))
                            tRef = null;

                        if (tRef == null)
                        {
                            Debug.LogWarning("Asset " + asset.UID + " has upload data that is not a byte array.");
                        }
                    }

                    // Any old entry is removed before Add. A null result is stored as well, but
                    // the next call treats it as a miss and tries again.
                    if (textureRefs.ContainsKey(fInfo.UID))
                    {
                        textureRefs.Remove(fInfo.UID);
                    }

                    textureRefs.Add(fInfo.UID, tRef);
                }
            }

            return tRef;
		}

		/// <summary>
		/// Same load as GetTexture but with no path checks and no cache, and the LoadImage result
		/// is ignored.
		/// </summary>
		static Texture2D TextureFromFile(string path)
		{
			var bytes = System.IO.File.ReadAllBytes(path);
			var tRef = new Texture2D(4, 4);
			tRef.LoadImage(bytes);
			return tRef;
		}

		/// <summary>
		/// Returns the asset type for a file extension, or null when no type claims it.
		/// </summary>
		public static System.Type GetAssetTypeForExtension(string extension)
        {
            if (_assetExtensions == null)
            {
                _assetExtensions = new Dictionary<Type, string[]>();
                _assetExtensions[typeof(ImageAsset)] = new string[] { "png", "jpg", "jpeg" };
                _assetExtensions[typeof(AudioAsset)] = new string[] { "wav", "mp3" };
                _assetExtensions[typeof(VideoAsset)] = new string[] { "mp4", "avi", "mov"};
                _assetExtensions[typeof(DocumentAsset)] = new string[] { "pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx"};
            }

            // Normalizes input so ".JPG " becomes "jpg" and maps to ImageAsset; every dot is
            // removed, not only a leading one.
            extension = extension.Replace(".", string.Empty).Trim().ToLower();

            foreach (var kvp in _assetExtensions)
            {
                // The four extension lists share no entry, so the order of the loop does not
                // change the result.
                if (kvp.Value.Contains(extension))
                {
                    return kvp.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Extension table keyed by asset type, built on the first call to
        /// GetAssetTypeForExtension.
        /// </summary>
        private static Dictionary<Type, string[]> _assetExtensions;

        /// <summary>
        /// Creates a FileInfo that is not linked to any asset, stores the bytes locally, then
        /// uploads them to S3.
        /// </summary>
        public static FileInfo UploadFile(byte[] data, string fileName, string fileExtension)
        {
            var newFile = (FileInfo)CE.Data.CreatePoco(typeof(FileInfo));
            newFile.Name = fileName; // Set this regardless
            newFile.FileName = Path.GetFileNameWithoutExtension(fileName);
            newFile.Bytes = data.Length;
            newFile.Extension = fileExtension;
            newFile.IsSource = true; // Assume it's a source file for now, variants not supported yet
            newFile.LanguageCode = CE.CurrentLang;
            newFile.LastUpDate = DateTime.UtcNow;
            newFile.CreateDate = DateTime.UtcNow;
            // A fresh revision GUID is what GetPath later compares against the file store's revID.
            newFile.Revision = Guid.NewGuid();

            try
            {                
                // When the uploader is not ready, the method returns null before anything is
                // written locally or remotely.
                if (S3Uploader.Instance.IsReady == false)
                {
                    Debug.LogError("Could not create asset. S3 uploader is not ready.");
                    return null;
                }
                else
                {
                    // Upload as new file
                    string s3FileName = "contentengine/" + newFile.UID + newFile.Extension;
                    // RemoteURL is set before the upload, so the record already carries its final
                    // download address when it is saved.
                    newFile.RemoteURL = "https://s3.amazonaws.com/" + S3Uploader.Instance.bucketName + "/" + s3FileName;

                    Debug.Log("Target download path " + newFile.RemoteURL);
                    Debug.Log("<color=red>Target download path " + newFile.RemoteURL + "</color>");

                    // Save a local copy and upload to S3
                    CE.Files.PutBytes(data, newFile.Extension, newFile.UID, newFile.Revision, (bool b) => {
                        // The S3 upload starts inside the PutBytes callback, so the local copy is
                        // written first.
                        S3Uploader.Instance.UploadBytes(data, s3FileName, (bool success, string filePath) => {
                            if (success)
                            {
                                Debug.Log("<color=red>Successfully uploaded new asset to S3. " + filePath + "</color>");

                                // Make local data changes visible in the Content Editor
                                CE.Data.Update(newFile);
                            }
                            else
                            {
                                // On a failed upload the record is deleted from the data repo, so
                                // a FileInfo returned earlier may no longer exist there.
                                Debug.LogError("<color=red>Failed to upload asset (" + fileName + ") to S3.</color>");

                                // There was an upload failure, so remove the asset from the data repo
                                CE.Data.Delete(newFile);
                            }
                        });
                    });              
               }
            }
            catch (Exception ex)
            {
                // Catches exceptions raised while starting the store and upload calls and returns
                // null.
                Debug.LogError("Could not create asset. " + ex.Message + " : " + ex.StackTrace);
                return null;
            }
            
            // Returned whether or not the upload callbacks have run yet; their outcome decides
            // whether the record is kept.
            return newFile;
        }

        /// <summary>
        /// The method does the following:
        ///     1. Create a local localizable asset and a file info asset that have the data correctly populated.
        ///     2. If we are running, this should create a file that is cached locally and (if one does not already exist) upload the data remotely.
        /// </summary>
        private static ContentEngine.Core.Assets.Asset CreateFromBytes(byte[] data, string fileName, string fileExtension)
        {
            // The 52,428,800-byte limit applies only outside the editor.
            if (Application.isEditor == false && data.Length > 1024 * 1024 * 50) // 50 mb limit
            {
                Debug.LogError("Could not create asset. Upload limit is 50 MB.");
                return null;
            }

            // Same normalization as GetAssetTypeForExtension, so the stored Extension has no dot
            // and is lower case.
            fileExtension = fileExtension.Replace(".", string.Empty).Trim().ToLower();

			var type = GetAssetTypeForExtension(fileExtension);

            if (type == null)
            {
                Debug.LogError("Could not create asset " + fileName + ". File extension " + fileExtension + " not recognized.");
                return null;
            }

            if (type == typeof(ContentEngine.Core.Assets.Asset))
            {
                Debug.LogError("Could not create asset " + fileName + ". File extension " + fileExtension + " invalid.");
                return null;
            }

            LocalizableAsset<ScalarReference<FileInfo>> objAsset = null;

            // First try to locate an equivalent asset in the local DB (equivalent being the same filesize and previously having been added)
            var comparativeAsset = (FileInfo)CE.Data.GetAll().Where(a => a is FileInfo && ((FileInfo)a).Bytes == data.Length && ((FileInfo)a).IsSource).FirstOrDefault();

            // Only the first source FileInfo with the same byte count is considered as a duplicate
            // candidate.
            if (comparativeAsset != null && comparativeAsset.Asset != null)
            {
                var loadedAsset = comparativeAsset.Asset.Get();

                if (loadedAsset != null)
                {
                    objAsset = (LocalizableAsset<ScalarReference<FileInfo>>)loadedAsset;
                }
            }

            if (objAsset != null)
            {
                // Test if it's truly an existing asset that we're working with
                var compareData = System.IO.File.Exists(comparativeAsset.GetPath()) ? System.IO.File.ReadAllBytes(comparativeAsset.GetPath()) : null;

                // Byte-for-byte equality confirms the duplicate, and the existing asset is
                // returned with nothing written or uploaded.
                if (compareData != null && compareData.SequenceEqual(data))
                {
                    Debug.Log("Selected existing asset: " + fileName);
                    return objAsset;
                }
            }

            Debug.Log("Creating asset of type: " + type);

            // We *had* to create it fresh
            objAsset = (LocalizableAsset<ScalarReference<FileInfo>>)CE.Data.CreatePoco(type);
            var newFile = (FileInfo)CE.Data.CreatePoco(typeof(FileInfo));
            objAsset.Name = fileName; // Set this regardless
            // The asset's slot for the current language points to the new file, and the file's
            // Asset points back. This two-way link is what the duplicate check and GetTexture's
            // CID match use.
            objAsset[CE.CurrentLang] = new ScalarReference<FileInfo>(newFile);


            newFile.Name = fileName; // Set this regardless
            newFile.FileName = Path.GetFileNameWithoutExtension(fileName);
            newFile.Asset = new ScalarReference<ContentEngine.Core.Assets.Asset>(objAsset);
            newFile.Bytes = data.Length;
            newFile.Extension = fileExtension;
            newFile.IsSource = true; // Assume it's a source file for now, variants not supported yet
            newFile.LanguageCode = CE.CurrentLang;
            newFile.LastUpDate = DateTime.UtcNow;
            newFile.CreateDate = DateTime.UtcNow;
            // A new revision GUID, later checked by GetPath against the stored record.
            newFile.Revision = Guid.NewGuid();


            if (objAsset != null)
            {
                try
                {


                    // When the uploader is not ready, the newly created asset and file are
                    // returned as null and are not written locally.
                    if (S3Uploader.Instance.IsReady == false)
                    {
                        Debug.LogError("Could not create asset. S3 uploader is not ready.");
                        return null;
                    } else
                    {
                        // Upload as new file
                        string s3FileName = "contentengine/" + newFile.UID + "." + newFile.Extension;
                        newFile.RemoteURL = "https://s3.amazonaws.com/" + S3Uploader.Instance.bucketName + "/" + s3FileName;

                        Debug.Log("Target download path " + newFile.RemoteURL);
                        Debug.Log("<color=red>Target download path " + newFile.RemoteURL + "</color>");

                        // The local copy is written first, and the S3 upload starts from its
                        // callback.
                        CE.Files.PutBytes(data, newFile.Extension, newFile.UID, newFile.Revision, (bool b) =>
                        {
                            S3Uploader.Instance.UploadBytes(data, s3FileName, (bool success, string filePath) =>
                            {
                                if (success)
                                {
                                    Debug.Log("<color=red>Successfully uploaded new asset to S3. " + filePath + "</color>");

                                    // Make local data changes visible in the Content Editor
                                    CE.Data.Update(objAsset);
                                    // Both the asset and its file are updated only after a
                                    // successful upload.
                                    CE.Data.Update(newFile);
                                }
                                else
                                {
                                    // On failure both new records are deleted together, so the
                                    // asset returned below may disappear afterwards.
                                    Debug.LogError("<color=red>Failed to upload asset (" + objAsset.UID + ") to S3.</color>");

                                    // There was an upload failure, so delete the newly added files from CE
                                    CE.Data.Delete(objAsset, newFile);
                                }
                            });
                        });
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Could not create asset. " + ex.Message + " : " + ex.StackTrace);
                    return null;
                }
            }
            else
            {
                Debug.Log("Could not update asset " + fileName);
                return null;
            }

            return objAsset;
        }

        /// <summary>
        /// Creates an asset from a file on disk or reuses one whose stored bytes are identical.
        /// </summary>
        public static ContentEngine.Core.Assets.Asset CreateFromFile(string fullPath)
        {
            Debug.Log("CreateFromFile " + fullPath);
            var name = Path.GetFileNameWithoutExtension(fullPath);
            // The extension is lower-cased without its dot before the type lookup.
            var extension = Path.GetExtension(fullPath).TrimStart('.').ToLower();
            var type = GetAssetTypeForExtension(extension);

            // A missing file and an unknown extension give the same error message and a null
            // result.
            if (!System.IO.File.Exists(fullPath) || type == null)
            {
                Debug.LogError("Could not create asset " + name + ". File extension " + extension + " not recognized.");
                return null;
            }

            // The whole file is read into memory, both for the comparison and for the upload.
            var data = System.IO.File.ReadAllBytes(fullPath);

            // First try to locate an equivalent asset in the local DB (equivalent being the same filesize and previously having been added)
            var comparativeAsset = (FileInfo)CE.Data.GetAll().Where(a => a is FileInfo && ((FileInfo)a).Bytes == data.Length && ((FileInfo)a).IsSource).FirstOrDefault();

            // A file of the same size is reused only when its bytes are the same.
            if (comparativeAsset != null && comparativeAsset.Asset != null && comparativeAsset.Asset.Get() != null
                && System.IO.File.Exists(comparativeAsset.GetPath()) && System.IO.File.ReadAllBytes(comparativeAsset.GetPath()).SequenceEqual(data))
            {
                return (LocalizableAsset<ScalarReference<FileInfo>>)comparativeAsset.Asset.Get();
            }
            
            // CreateFromBytes repeats the same duplicate lookup and also applies the 50 MB limit
            // outside the editor.
            return CreateFromBytes(data, name, extension);
        }

    }
}
