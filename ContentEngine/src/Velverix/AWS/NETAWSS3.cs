using System;
using System.Collections.Generic;
using UnityEngine;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.Runtime;
using System.IO;

namespace Velverix.AWS
{
    public class NETAWSS3
    {
        private IAmazonS3 m_client;
        private Dictionary<string, S3DownloadFileEventHandler> m_downloadFileHandlers = new Dictionary<string, S3DownloadFileEventHandler>();
        private Dictionary<string, S3DownloadDirectoryEventHandler> m_downloadDirectoryHandlers = new Dictionary<string, S3DownloadDirectoryEventHandler>();
        private Dictionary<string, S3UploadEventHandler> m_uploadHandlers = new Dictionary<string, S3UploadEventHandler>();
        private Dictionary<string, S3UploadDirectoryEventHandler> m_uploadDirectoryHandlers = new Dictionary<string, S3UploadDirectoryEventHandler>();
        private bool m_isInitialized = false;

        /// <summary>
        /// Gets the client used to communicate with Amazon S3 server. 
        /// WARNING: Only use this to control the Amazon S3 server if you cannot achieve your goal using one of the wrapper methods below!
        /// </summary>
        public IAmazonS3 Client
        {
            get { return m_client; }
        }

        /// <summary>
        /// Gets if the client is intialized and ready to be used.
        /// </summary>
        public bool IsInitialized
        {
            get { return m_isInitialized; }
        }

        /// <summary>
        /// Gets a collection of file download keys that are currently being downloaded (there must be a one to one ratio between keys and active downloads).
        /// </summary>
        public Dictionary<string, S3DownloadFileEventHandler>.KeyCollection FileDownloadsInProgress
        {
            get { return m_downloadFileHandlers.Keys; }
        }

        /// <summary>
        /// Gets a collection of upload file keys that are currently being uploadeded (there must be a one to one ratio between keys and active uploads).
        /// </summary>
        public Dictionary<string, S3UploadEventHandler>.KeyCollection FileUploadsInProgress
        {
            get { return m_uploadHandlers.Keys; }
        }

        /// <summary>
        /// Gets a collection of upload directory keys that are currently being uploaded (there must be one to one ratio between keys and active uploads).
        /// </summary>
        public Dictionary<string, S3UploadDirectoryEventHandler>.KeyCollection DirectoryUploadsInProgress
        {
            get { return m_uploadDirectoryHandlers.Keys; }
        }

        /// <summary>
        /// Gets a collection of upload directory keys that are currently being downloadeded (there must be a one to one ratio between keys and active downloads).
        /// </summary>
        public Dictionary<string, S3DownloadDirectoryEventHandler>.KeyCollection DirectoryDownloadsInProgress
        {
            get { return m_downloadDirectoryHandlers.Keys; }
        }

        /// <summary>
        /// Initializes the AWSS3Components. 
        /// This method must be called before using any other AWSS3 method!
        /// </summary>
        /// <param name="accessKey"></param>
        /// <param name="secretKey"></param>
        /// <param name="region"></param>
        /// <param name="onInitializeHandler"></param>
        public void Initialize(string accessKey, string secretKey, EAWSRegion region, S3InitializeEventHandler onInitializeHandler)
        {
            // A new client replaces any earlier one each time this runs. Nothing here disposes the
            // previous client.
            m_client = new AmazonS3Client(accessKey, secretKey, NETAWSS3.GetRegionEndpoint(region));
            m_isInitialized = true;

            if (onInitializeHandler != null)
            {
                // The handler is always called with true. Creating the client does not contact the
                // server, so bad credentials only show up on the first request.
                onInitializeHandler(true);
            }
        }

        /// <summary>
        /// Marks the client as no longer initialized.
        /// Closing the client is important when changing the user credentials, e.g. when logging in or out.
        /// Please note that the client cannot be closed if there's any ongoing uploads/downloads.
        /// </summary>
        public void Close(S3CloseEventHandler onCloseHandler)
        {
            // Only file downloads, file uploads and directory uploads are checked. Directory
            // downloads in progress do not block closing.
            if (m_downloadFileHandlers.Count > 0 || m_uploadHandlers.Count > 0 || m_uploadDirectoryHandlers.Count > 0)
            {
                Debug.LogError("(Velverix)AmazonS3 - Cannot Close S3 Client when there's still upload or download commands still in progress!");

                if (onCloseHandler != null)
                {
                    onCloseHandler(false);
                }
            }
            else
            {
                // Only the flag is cleared. m_client keeps its reference until Initialize replaces
                // it with a client built from new credentials.
                m_isInitialized = false;

                if (onCloseHandler != null)
                {
                    onCloseHandler(true);
                }
            }
        }

        /// <summary>
        /// Maps the app's region enum onto the SDK endpoint. Any value without a case falls back to
        /// USEast1 instead of throwing.
        /// </summary>
        public static RegionEndpoint GetRegionEndpoint(EAWSRegion region)
        {
            switch (region)
            {
                case EAWSRegion.APNortheast1:
                    return RegionEndpoint.APNortheast1;

                case EAWSRegion.APSoutheast1:
                    return RegionEndpoint.APSoutheast1;

                case EAWSRegion.APSoutheast2:
                    return RegionEndpoint.APSoutheast2;

                case EAWSRegion.EUWest1:
                    return RegionEndpoint.EUWest1;

                case EAWSRegion.SAEast1:
                    return RegionEndpoint.SAEast1;

                case EAWSRegion.USEast1:
                    return RegionEndpoint.USEast1;

                case EAWSRegion.USWest1:
                    return RegionEndpoint.USWest1;

                case EAWSRegion.USWest2:
                    return RegionEndpoint.USWest2;

                default:
                    // An enum value added later without a matching case will silently use USEast1.
                    return RegionEndpoint.USEast1;
            }
        }

        /// <summary>
        /// Creates a new AWS S3 bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html </param>
        /// <param name="onCreateBucketHandler">Optional parameter. This gets invoked when the bucket creation request has successfully gone through the AWS server. With this param it first has to be verified that the server can fulfull the request and has created the bucket, this event doesn't ensure that!</param>
        public void CreateBucket(string bucketName, S3CreateBucketEventHandler onCreateBucketHandler)
        {
            try
            {
                PutBucketRequest request = new PutBucketRequest()
                {
                    BucketName = bucketName,
                    UseClientRegion = true,
                };

                m_client.PutBucket(request, (response) =>
                {
                    if (onCreateBucketHandler != null)
                    {
                        // Success means only that a response object came back. Callers wanting
                        // proof that the bucket exists should list the buckets afterwards.
                        onCreateBucketHandler(response != null, bucketName);
                    }
                });
            }
            catch (Exception ex)
            {
                if (onCreateBucketHandler != null)
                {
                    onCreateBucketHandler(false, bucketName);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                // These two error codes point to wrong credentials, so they get a dedicated log
                // line. Every other error logs the raw message.
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when creating bucket '{1}', message: {0}", ex.Message, bucketName));
                }
            }
        }

        /// <summary>
        /// Deletes an AWS S3 bucket, but before the bucket gets deleted, all its files are deleted. 
        /// </summary>
        /// <param name="bucketName">The name of the bucket, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html </param>
        /// <param name="onDeleteBucketHandler">Optional parameter. This gets invoked when the bucket delete request has successfully gone through the AWS server. With this param it first has to be verified that the server can fulfull the request and has deleted the bucket, this event doesn't ensure that!</param>
        public void DeleteBucket(string bucketName, S3DeleteBucketEventHandler onDeleteBucketHandler)
        {
            try
            {
                // Empty the bucket first, otherwise the bucket delete operation will fail
                DeleteAllFiles(bucketName, (success) =>
                {
                    if (success)
                    {
                        DeleteBucketRequest deleteBucketRequest = new DeleteBucketRequest()
                        {
                            BucketName = bucketName,
                            UseClientRegion = true,
                        };

                        m_client.DeleteBucket(deleteBucketRequest, (response) =>
                        {
                            if (onDeleteBucketHandler != null)
                            {
                                onDeleteBucketHandler(response != null, bucketName);
                            }
                        });
                    }
                    else
                    {
                        // If emptying failed, the bucket delete is not attempted and the handler
                        // reports false.
                        if (onDeleteBucketHandler != null)
                        {
                            onDeleteBucketHandler(false, bucketName);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                if (onDeleteBucketHandler != null)
                {
                    onDeleteBucketHandler(false, bucketName);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when creating bucket '{1}', message: {0}", ex.Message, bucketName));
                }
            }
        }

        /// <summary>
        /// Deletes an AWS S3 object.
        /// </summary>
        /// <param name="bucketName">The name of the bucket, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html </param>
        /// <param name="objectName">The name of the object. This must include any postfixed paths in the S3 server, e.g. images/cat.jpg.</param>
        /// <param name="onDeleteObjectHandler">Optional parameter. This gets invoked when the object (file) delete request has successfully gone through the AWS server. With this param it first has to be verified that the server can fulfull the request and has deleted the bucket, this event doesn't ensure that!</param>
        public void DeleteFile(string bucketName, string objectName, S3DeleteFileEventHandler onDeleteObjectHandler)
        {
            try
            {
                DeleteObjectRequest request = new DeleteObjectRequest()
                {
                    BucketName = bucketName,
                    Key = objectName,
                };

                m_client.DeleteObject(request, (response) =>
                {
                    if (onDeleteObjectHandler != null)
                    {
                        onDeleteObjectHandler(response != null, objectName);
                    }
                });
            }
            catch (Exception ex)
            {
                if (onDeleteObjectHandler != null)
                {
                    onDeleteObjectHandler(false, objectName);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when deleting object '{1}', message: {0}", ex.Message, objectName));
                }
            }
        }

        /// <summary>
        /// Deletes all files in a bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html </param>
        /// <param name="onDone">Optional parameter. This gets invoked when all the objects were successfully deleted.</param>
        private void DeleteAllFiles(string bucketName, Action<bool> onDone)
        {
            try
            {
                ListObjectsInBucket(bucketName, (bool success, string bucketNameFromCallback, List<string> objectsInBucket) =>
                {
                    if (success)
                    {
                        // A listing returns at most 1000 keys, so the bucket is listed again after
                        // each deleted page until a listing comes back empty.
                        DeleteFiles(bucketName, objectsInBucket, (deleted) =>
                        {
                            if (deleted && objectsInBucket.Count > 0)
                            {
                                DeleteAllFiles(bucketName, onDone);
                            }
                            else if (onDone != null)
                            {
                                onDone(deleted);
                            }
                        });
                    }
                    else
                    {
                        if (onDone != null)
                        {
                            onDone(false);
                        }
                    }


                });
            }
            catch (Exception ex)
            {
                if (onDone != null)
                {
                    onDone(false);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when deleting all files in bucket '{1}', message: {0}", ex.Message, bucketName));
                }
            }
        }

        private void DeleteFiles(string bucketName, List<string> keys, Action<bool> onDone)
        {
            try
            {
                // An empty or null key list counts as success at once. DeleteObjects is never sent
                // with zero keys.
                if (keys == null || keys.Count == 0)
                {
                    if (onDone != null)
                    {
                        onDone(true);
                    }
                    return;
                }

                DeleteObjectsRequest request = new DeleteObjectsRequest()
                {
                    BucketName = bucketName,
                    Quiet = true,
                };

                foreach (string key in keys)
                {
                    request.AddKey(key);
                }

                m_client.DeleteObjects(request, (response) =>
                {
                    Debug.Log("Deleted objects in bucket.");

                    if (onDone != null)
                    {
                        // A key that failed to delete is a failure, or the bucket would be
                        // listed and emptied again without end.
                        onDone(response != null && response.DeleteErrors.Count == 0);
                    }
                });
            }
            catch (Exception ex)
            {
                if (onDone != null)
                {
                    onDone(false);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when deleting files in bucket '{1}', message: {0}", ex.Message, bucketName));
                }
            }
        }

        /// <summary>
        /// Lists all the bucket names that the current user has created.
        /// </summary>
        /// <param name="onListBucketsHandler">Required parameter. This gets invoked when the bucket listing request has gone through the AWS server.</param>
        public void ListBuckets(S3ListBucketsEventHandler onListBucketsHandler)
        {
            try
            {
                ListBucketsRequest request = new ListBucketsRequest();
                m_client.ListBuckets(request, (response) =>
                {
                    // A failed request still passes an empty list, not null, to the handler. Only
                    // the exception path passes null.
                    List<string> listOfBucketNames = new List<string>();

                    if (response != null)
                    {
                        foreach (S3Bucket bucket in response.Buckets)
                        {
                            listOfBucketNames.Add(bucket.BucketName);
                        }
                    }

                    if (onListBucketsHandler != null)
                    {
                        onListBucketsHandler(response != null, listOfBucketNames);
                    }
                });
            }
            catch (Exception ex)
            {
                if (onListBucketsHandler != null)
                {
                    // On an exception the list is null, so handlers must check success before
                    // using it.
                    onListBucketsHandler(false, null);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                    Debug.LogError("If you haven't signed up for Amazon S3, please visit http://aws.amazon.com/s3");
                }
                else if (amazonS3Exception != null)
                {
                    Debug.LogError(string.Format("An Error, number {0}, occurred when listing buckets with the message '{1}", amazonS3Exception.ErrorCode, amazonS3Exception.Message));
                }
                else
                {
                    Debug.LogError(string.Format("An Error, occurred when listing buckets with the message '{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Lists all the file (object) keys in the bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="onListObjectsHandler">Required parameter. This gets invoked when the bucket listing request has gone through the AWS server.</param>
        public void ListObjectsInBucket(string bucketName, S3ListObjectsEventHandler onListObjectsHandler)
        {
            // A null prefix lists the bucket with no filter.
            ListObjectsInBucket(bucketName, null, onListObjectsHandler);
        }

        /// <summary>
        /// Lists all the file (object) keys in the bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="searchPrefix">Optional param filter that limits the list of objects that are currently in the bucket. https://docs.aws.amazon.com/AmazonS3/latest/dev/ListingKeysUsingAPIs.html </param>
        /// <param name="onListObjectsHandler">Required parameter. This gets invoked when the bucket listing request has gone through the AWS server.</param>
        public void ListObjectsInBucket(string bucketName, string searchPrefix, S3ListObjectsEventHandler onListObjectsHandler)
        {
            try
            {
                ListObjectsRequest request = new ListObjectsRequest()
                {
                    BucketName = bucketName,
                    Prefix = searchPrefix
                };

                m_client.ListObjects(request, (response) =>
                {
                    List<string> listOfObjectKeys = new List<string>();

                    if (response != null)
                    {
                        foreach (S3Object s3Object in response.S3Objects)
                        {
                            listOfObjectKeys.Add(s3Object.Key);
                        }
                    }

                    if (onListObjectsHandler != null)
                    {
                        // The bucket name is passed back so one handler can serve several listing
                        // calls at once.
                        onListObjectsHandler(response != null, bucketName, listOfObjectKeys);
                    }
                });
            }
            catch (Exception ex)
            {
                if (onListObjectsHandler != null)
                {
                    onListObjectsHandler(false, bucketName, null);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when listing objects in bucket {1}, message: {0}", ex.Message, bucketName));
                }
            }
        }

        /// <summary>
        /// Downloads stream from bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket.</param>
        /// <param name="key">Unique key to identify the download.</param>
        /// <param name="onDownloadStreanEventHandler">This gets invoked when the download is finished either in success or failure. The stream parameter is null if the download fails.</param>
        public void DownloadStream(string bucketName, string key, S3DownloadStreamEventHandler onDownloadStreanEventHandler)
        {
            bool added = false;
            try
            {
                // Stream downloads share m_downloadFileHandlers with file downloads. A stream
                // download and a file download of the same key cannot run together.
                if (m_downloadFileHandlers.ContainsKey(key))
                {
                    throw new Exception("Cannot download stream with key:" + key + " . A download with the same key is already in progress!");
                }

                // A handler is required because the stream is only handed over through it.
                if (onDownloadStreanEventHandler == null)
                {
                    throw new Exception("Cannot download stream with key:" + key + " . No valid event handler was found.");
                }

                // Dummy event handler
                // Note: This is so that the FileDownloadsInProgress Keycollection returns the download.
                // Could be refactored so that the FileDownloadsInProgress has its own separate event handler collection.
                m_downloadFileHandlers.Add(key, (success, streamKey) => { });
                added = true;

                // The TransferUtility is disposed when this block exits, which may be before the
                // asynchronous callback runs.
                using (TransferUtility fileTransferUtility = new TransferUtility(m_client))
                {
                    TransferUtilityOpenStreamRequest request = new TransferUtilityOpenStreamRequest();
                    request.BucketName = bucketName;
                    request.Key = key;

                    fileTransferUtility.OpenStream(request, (stream) =>
                     {
                         // Ensure that the download is actually in the dictionary.
                         if (m_downloadFileHandlers.ContainsKey(key))
                         {
                             m_downloadFileHandlers.Remove(key);
                         }

                         // The stream handler is called whether or not the open succeeded. It gets
                         // whatever stream the SDK hands back.
                         onDownloadStreanEventHandler(key, stream);
                     });
                }
            }
            catch (Exception ex)
            {
                // The catch also runs when the guard above throws because the key is already in
                // use. The entry then belongs to the earlier, still-running download and stays.
                if (added && m_downloadFileHandlers.ContainsKey(key))
                {
                    m_downloadFileHandlers.Remove(key);
                }

                if (onDownloadStreanEventHandler != null)
                {
                    // The handler was checked for null above, but the guard that throws on a
                    // duplicate key runs first. So this null check is still needed when both
                    // conditions fail together.
                    onDownloadStreanEventHandler(key, null);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when downloading key '{1}', message: {0}", ex.Message, key));
                }
            }
        }

        /// <summary>
        /// Downloads a file from AWS S3 to the specified local path.
        /// </summary>
        /// <param name="bucketName">The name of the bucket.</param>
        /// <param name="key">The unique key of the file that's going to be downloaded, with the key being the s3 uploaded file's path. </param>
        /// <param name="destinationPath">The path where the file is going to be downloaded on the device,e.g. C:/Users/YourUsername/Downloads/hello.w4m</param>
        /// <param name="onDownloadFileEventHandler">Optional parameter. This gets invoked after the download is either a success or failed out on an exception.This method first has to be
        /// verified that the server handled the upload correctly, and that the file has gone valid checks.</param>
        public void DownloadFile(string bucketName, string key, string destinationPath, S3DownloadFileEventHandler onDownloadFileEventHandler)
        {
            bool added = false;
            try
            {
                if (m_downloadFileHandlers.ContainsKey(key))
                {
                    throw new Exception("Cannot download file with key:" + key + " . A download with the same key is already in progress!");
                }

                // Although the XML doc calls the handler optional, a null handler is rejected
                // here.
                if (onDownloadFileEventHandler == null)
                {
                    throw new Exception("Cannot download file with key:" + key + " . No valid event handler was found.");
                }

                // The caller's handler is kept under the key until the download's result reports it.
                m_downloadFileHandlers.Add(key, onDownloadFileEventHandler);
                added = true;

                using (TransferUtility fileTransferUtility = new TransferUtility(m_client))
                {
                    TransferUtilityDownloadRequest request = new TransferUtilityDownloadRequest();
                    request.BucketName = bucketName;
                    request.FilePath = destinationPath;
                    request.Key = key;

                    request.WriteObjectProgressEvent += OnDownloadFileProgress;

                    // The result, not the progress, reports the end: the last bytes are read before
                    // the file is complete. The handler is called before its entry is removed.
                    fileTransferUtility.Download(request, (success) =>
                    {
                        if (m_downloadFileHandlers.ContainsKey(key))
                        {
                            m_downloadFileHandlers[key](success, key);
                            m_downloadFileHandlers.Remove(key);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                if (added && m_downloadFileHandlers.ContainsKey(key))
                {
                    m_downloadFileHandlers.Remove(key);
                }

                if (onDownloadFileEventHandler != null)
                {
                    onDownloadFileEventHandler(false, key);
                }

                AmazonS3Exception amazonS3Exception = ex as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when downloading key '{1}', message: {0}", ex.Message, key));
                }
            }
        }

        /// <summary>
        /// Downloads the contents of an Amazon S3 bucket to a local path on the users disk.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to download.</param>
        /// <param name="s3DirectoryPath">The directory that is going to be downloaded from the AWS bucket.</param>
        /// <param name="savePath">The local file path where it's going to be downloaded.</param>
        /// <param name="recursive">True to recursively search and download all files in subdirectories.</param>
        /// <param name="onDownloadDirectoryEventHandler">Optional parameter to check if download was successfull. Note! This event handler is unreliable as it doesn't 
        /// call the client's WriteObjectProgressEvents, which notifies the current progress of the download.</param>
        public void DownloadDirectory(string bucketName, string s3DirectoryPath, string savePath, bool recursive, S3DownloadDirectoryEventHandler onDownloadDirectoryEventHandler)
        {
            bool added = false;
            try
            {
                if (m_downloadDirectoryHandlers.ContainsKey(s3DirectoryPath))
                {
                    throw new Exception("Cannot download directory with key:" + s3DirectoryPath + " . A download with the same key is already in progress!");
                }

                if (onDownloadDirectoryEventHandler == null)
                {
                    throw new Exception("Cannot download directory with key:" + s3DirectoryPath + " . No valid event handler was found.");
                }

                // Directory downloads are keyed by the remote directory path, not by bucket. The
                // same path in two different buckets counts as the same transfer and is refused
                // while one is running.
                m_downloadDirectoryHandlers.Add(s3DirectoryPath, onDownloadDirectoryEventHandler);
                added = true;

                using (TransferUtility fileTransferUtility = new TransferUtility(m_client))
                {
                    TransferUtilityDownloadDirectoryRequest request = new TransferUtilityDownloadDirectoryRequest();
                    request.BucketName = bucketName;
                    request.S3Directory = s3DirectoryPath;
                    request.LocalDirectory = savePath;

                    // Note! The handler OnDownloadDirectoryProgress don't seem to get called, hence why using request Action<bool> instead
                    // It's possible that Download directory is worked on and will get more complete in the future new versions of the AWS SDK. This is why the handlers OnUploadDirectoryProgress and OnDownloadDirectoryProgress are still present.
                    request.DownloadedDirectoryProgressEvent += OnDownloadDirectoryProgress;

                    // As with file downloads, the result reports the end, before the entry is removed.
                    fileTransferUtility.DownloadDirectory(request, (success) =>
                    {
                        if (m_downloadDirectoryHandlers.ContainsKey(s3DirectoryPath))
                        {
                            m_downloadDirectoryHandlers[s3DirectoryPath](success, s3DirectoryPath);
                            m_downloadDirectoryHandlers.Remove(s3DirectoryPath);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                if (added && m_downloadDirectoryHandlers.ContainsKey(s3DirectoryPath))
                {
                    m_downloadDirectoryHandlers.Remove(s3DirectoryPath);
                }

                if (onDownloadDirectoryEventHandler != null)
                {
                    onDownloadDirectoryEventHandler(false, s3DirectoryPath);
                }

                AmazonS3Exception amazonS3Exception = e as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when downloading directory with key {1}, message: {0}", e.Message, s3DirectoryPath));
                }
            }
        }
        /// <summary>
        /// Uploads a stream (a System.IO.Stream object) to the supplied bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="stream">The System.IO.Stream object that is to be saved to a bucket on the server</param>
        /// <param name="key">The name of the file that the stream will get saved as. If it contains file types then the file will be uploaded as them, otherwise it will just be uploaded as a memory stream only.
        /// Example result if successfull on filename: https://s3-us-west-2.amazonaws.com/yourbucketnamegoeshere/yourfilenamegoeshere.txt  </param>
        /// <param name="onUploadHandler">Optional parameter. This gets invoked when the upload is finished. This method first has to be verified that the server handled the upload correctly,
        /// and that the file has gone valid checks.</param>
        public void UploadStream(string bucketName, Stream stream, string key, S3UploadEventHandler onUploadHandler)
        {
            // Uploads default to the Private canned ACL, so objects are not publicly readable
            // unless a different ACL is passed.
            UploadStream(bucketName, stream, key, S3CannedACL.Private, onUploadHandler);
        }

        /// <summary>
        /// Uploads a stream (a System.IO.Stream object) to the supplied bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="stream">The System.IO.Stream object that is to be saved to a bucket on the server</param>
        /// <param name="key">The name of the file that the stream will get saved as. If it contains file types then the file will be uploaded as them, otherwise it will just be uploaded as a memory stream only.
        /// Example result if successfull on filename: https://s3-us-west-2.amazonaws.com/yourbucketnamegoeshere/yourfilenamegoeshere.txt  </param>
        /// <param name="cannedACL">Optional parameter to override for instance AWSS3.DefaultCannedACL in AWSS3Constants</param>
        /// <param name="onUploadHandler">Optional parameter. This gets invoked when the upload is finished. This method first has to be verified that the server handled the upload correctly,
        /// and that the file has gone valid checks.</param>
        public void UploadStream(string bucketName, Stream stream, string key, S3CannedACL cannedACL, S3UploadEventHandler onUploadHandler)
        {
            bool added = false;
            try
            {
                if (m_uploadHandlers.ContainsKey(key))
                {
                    throw new Exception("Cannot upload stream with key:" + key + " . An upload with the same key is already in progress!");
                }

                if (onUploadHandler == null)
                {
                    throw new Exception("Cannot upload stream with key:" + key + " . No valid event handler was found.");
                }

                // The handler is stored under the S3 key until the upload's result reports it.
                m_uploadHandlers.Add(key, onUploadHandler);
                added = true;
                using (TransferUtility fileTransferUtility = new TransferUtility(m_client))
                {
                    TransferUtilityUploadRequest request = new TransferUtilityUploadRequest();
                    request.BucketName = bucketName;
                    request.Key = key;
                    request.InputStream = stream;
                    request.CannedACL = cannedACL;
                    request.UploadProgressEvent += OnUploadFileProgress;

                    // The result, not the progress, reports the end: the last bytes are sent before
                    // the server has accepted them. The handler is called before its entry is
                    // removed, so it cannot start a new upload with the same key.
                    fileTransferUtility.Upload(request, (success) =>
                    {
                        if (m_uploadHandlers.ContainsKey(key))
                        {
                            m_uploadHandlers[key](success, key);
                            m_uploadHandlers.Remove(key);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                if (added && m_uploadHandlers.ContainsKey(key))
                {
                    m_uploadHandlers.Remove(key);
                }

                if (onUploadHandler != null)
                {
                    onUploadHandler(false, key);
                }

                AmazonS3Exception amazonS3Exception = e as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when uploading file with key {1}, message: {0}", e.Message, key));
                }
            }
        }

        /// <summary>
        /// Uploads a file from disk to the supplied bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="filePath">The local filepath of the file to be uploaded</param>
        /// <param name="key">The name of the file what it will get saved as, with the same file type. Example result if successfull on filename: https://s3-us-west-2.amazonaws.com/yourbucketnamegoeshere/yourfilenamegoeshere.jpg  </param>
        /// <param name="onUploadHandler">Optional parameter. This gets invoked when the upload is finished. This method first has to be verified that the server handled the upload correctly,
        /// and that the file has gone valid checks.</param>
        public void UploadFile(string bucketName, string filePath, string key, S3UploadEventHandler onUploadHandler)
        {
            // Defaults to the Private canned ACL.
            UploadFile(bucketName, filePath, key, S3CannedACL.Private, onUploadHandler);
        }

        /// <summary>
        /// Uploads a file from disk to the supplied bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="filePath">The local filepath of the file to be uploaded</param>
        /// <param name="key">The name of the file what it will get saved as, with the same file type. Example result if successfull on filename: https://s3-us-west-2.amazonaws.com/yourbucketnamegoeshere/yourfilenamegoeshere.jpg  </param>
        /// <param name="cannedACL">Optional parameter to override for instance AWSS3.DefaultCannedACL in AWSS3Constants</param>
        /// <param name="onUploadHandler">Optional parameter. This gets invoked when the upload is finished. This method first has to be verified that the server handled the upload correctly,
        /// and that the file has gone valid checks.</param>
        public void UploadFile(string bucketName, string filePath, string key, S3CannedACL cannedACL, S3UploadEventHandler onUploadHandler)
        {
            bool added = false;
            try
            {
                if (m_uploadHandlers.ContainsKey(key))
                {
                    throw new Exception("Cannot upload file with key:" + key + " . An upload with the same key is already in progress!");
                }

                if (onUploadHandler == null)
                {
                    throw new Exception("Cannot upload file with key:" + key + " . No valid event handler was found.");
                }

                // Uploads from a file and from a stream share m_uploadHandlers. A file upload and
                // a stream upload to the same key cannot run at the same time.
                m_uploadHandlers.Add(key, onUploadHandler);
                added = true;

                using (TransferUtility fileTransferUtility = new TransferUtility(m_client))
                {
                    TransferUtilityUploadRequest request = new TransferUtilityUploadRequest();
                    request.BucketName = bucketName;
                    request.Key = key;
                    request.FilePath = filePath;
                    request.CannedACL = cannedACL;
                    request.UploadProgressEvent += OnUploadFileProgress;

                    fileTransferUtility.Upload(request, (success) =>
                    {
                        if (m_uploadHandlers.ContainsKey(key))
                        {
                            m_uploadHandlers[key](success, key);
                            m_uploadHandlers.Remove(key);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                if (added && m_uploadHandlers.ContainsKey(key))
                {
                    m_uploadHandlers.Remove(key);
                }

                if (onUploadHandler != null)
                {
                    // On this failure the handler receives the local file path, while the upload's
                    // result passes the S3 key. Callers matching on the second argument must allow
                    // for both.
                    onUploadHandler(false, filePath);
                }

                AmazonS3Exception amazonS3Exception = e as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when uploading file with key {1}, message: {0}", e.Message, key));
                }
            }
        }

        /// <summary>
        /// Uploads a directory of files from disk to the supplied bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="uploadPath">The prefix is for targeting a remote subdirectory below the bucket. The prefix string will be used as the Key for targeting the upload in the remote bucket by identifying a virtualized path. By only searching for a virtual path instead of
        /// searching for different buckets, many Amazon AWS S3 operations such as File Listings given a bucket name will not be affected adversely by working folders that exist in different subdirectories.</param>
        /// <param name="directoryPath">This is the path on the local file system that you want to upload to the corresponding bucket.</param>
        /// <param name="recursively">If true the directory and all subdirectories will be uploaded to S3 bucket recursively; otherwise only the files in the
        /// directory specified will uploaded.</param>
        /// <param name="searchPattern">Required string to filter the files in the directory to upload. Filtering is done by only uploading file names that match
        /// the specified pattern. This parameter also supports the wildcards * and ? with all other characters matching
        /// just the corresponding characters in a filename. This can be used to specify a specific file type by setting your search pattern as *.yourfiletype
        /// to only find those kind of files. You can also search all files in a directory by setting the value to *.*.</param>
        /// <param name="onUploadDirectoryHandler">Optional parameter. This gets invoked when the upload is finished. This method first has to be verified that the server handled the upload correctly,
        /// and that the file has gone valid checks.</param>
        public void UploadDirectory(string bucketName, string uploadPath, string directoryPath, bool recursively, string searchPattern, S3UploadDirectoryEventHandler onUploadDirectoryHandler)
        {
            // Defaults to the Private canned ACL.
            UploadDirectory(bucketName, uploadPath, directoryPath, recursively, searchPattern, S3CannedACL.Private, onUploadDirectoryHandler);
        }

        /// <summary>
        /// Uploads a directory of files from disk to the supplied bucket.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="uploadPath">The prefix is for targeting a remote subdirectory below the bucket. The prefix string will be used as the Key for targeting the upload in the remote bucket by identifying a virtualized path. By only searching for a virtual path instead of
        /// searching for different buckets, many Amazon AWS S3 operations such as File Listings given a bucket name will not be affected adversely by working folders that exist in different subdirectories.</param>
        /// <param name="directoryPath">This is the path on the local file system that you want to upload to the corresponding bucket.</param>
        /// <param name="recursively">If true the directory and all subdirectories will be uploaded to S3 bucket recursively; otherwise only the files in the
        /// directory specified will uploaded.</param>
        /// <param name="searchPattern">Required string to filter the files in the directory to upload. Filtering is done by only uploading file names that match
        /// the specified pattern. This parameter also supports the wildcards * and ? with all other characters matching
        /// just the corresponding characters in a filename. This can be used to specify a specific file type by setting your search pattern as *.yourfiletype
        /// to only find those kind of files. You can also search all files in a directory by setting the value to *.*.</param>
        /// <param name="cannedACL">Optional parameter to override for instance AWSS3.DefaultCannedACL in AWSS3Constants</param>
        /// <param name="onUploadDirectoryHandler">Optional parameter. This gets invoked when the upload is finished. This method first has to be verified that the server handled the upload correctly,
        /// and that the file has gone valid checks.</param>
        public void UploadDirectory(string bucketName, string uploadPath, string directoryPath, bool recursively, string searchPattern, S3CannedACL cannedACL, S3UploadDirectoryEventHandler onUploadDirectoryHandler)
        {
            bool added = false;
            try
            {
                // Directory uploads are keyed by the local directory path.
                if (m_uploadDirectoryHandlers.ContainsKey(directoryPath))
                {
                    throw new Exception("Cannot upload directory:" + directoryPath + " . An upload with the same directory is already in progress!");
                }

                if (onUploadDirectoryHandler == null)
                {
                    throw new Exception("Cannot upload directory:" + directoryPath + " . No valid event handler was found.");
                }

                m_uploadDirectoryHandlers.Add(directoryPath, onUploadDirectoryHandler);
                added = true;

                using (TransferUtility fileTransferUtility = new TransferUtility(m_client))
                {
                    TransferUtilityUploadDirectoryRequest request = new TransferUtilityUploadDirectoryRequest();

                    // An empty or null pattern is replaced with a wildcard so that every file in
                    // the directory is picked up instead of none.
                    if (string.IsNullOrEmpty(searchPattern))
                    {
                        searchPattern = "*"; // Catch all folder search.
                    }

                    request.BucketName = bucketName;
                    request.Directory = directoryPath;
                    request.KeyPrefix = uploadPath;
                    request.SearchPattern = searchPattern;
                    // When recursively is false, only files directly inside directoryPath are
                    // uploaded. Files in subfolders are skipped.
                    request.SearchOption = (recursively) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                    request.CannedACL = cannedACL;

                    // Note! The handler OnUploadDirectoryProgress don't seem to get called, hence why using request Action<bool> instead
                    // It's possible that Upload directory is worked on and will get more complete in the future new versions of the AWS SDK. This is why the handlers OnUploadDirectoryProgress and OnDownloadDirectoryProgress are still present.
                    request.UploadDirectoryProgressEvent += OnUploadDirectoryProgress;

                    fileTransferUtility.UploadDirectory(request, (success) =>
                    {
                        if (m_uploadDirectoryHandlers.ContainsKey(directoryPath))
                        {
                            m_uploadDirectoryHandlers[directoryPath](success, directoryPath);
                            m_uploadDirectoryHandlers.Remove(directoryPath);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                if (added && m_uploadDirectoryHandlers.ContainsKey(directoryPath))
                {
                    m_uploadDirectoryHandlers.Remove(directoryPath);
                }

                if (onUploadDirectoryHandler != null)
                {
                    onUploadDirectoryHandler(false, directoryPath);
                }

                AmazonS3Exception amazonS3Exception = e as AmazonS3Exception;
                if (amazonS3Exception != null && amazonS3Exception.ErrorCode != null && (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Debug.LogError("Please check the provided AWS Credentials.");
                }
                else
                {
                    Debug.LogError(string.Format("An error occurred when directory, message: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Generates a downloadable URL to download an object from Amazon S3.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="key">The name of the file as it's saved on the bucket on Amazon S3.</param>
        /// <param name="expiresInMinutes">The number of minutes until the download URL will expire, after that a new request to download needs to be issued.</param>
        /// <param name="onGetDownloadUrlHandler">The event handler that gets the result of the request. onGetDownloadUrlHandler is empty if the call was unsuccessful.</param>
        [Obsolete("Use GetPreSignedURL instead")]
        public void GetDownloadUrl(string bucketName, string key, int expiresInMinutes, S3GetDownloadUrlEventHandler onGetDownloadUrlHandler)
        {
            // Kept for older callers and forwards unchanged.
            GetPreSignedURL(bucketName, key, expiresInMinutes, onGetDownloadUrlHandler);
        }

        /// <summary>
        /// Generates a pre-signed url, a downloadable URL, to download an object from Amazon S3.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="key">The name of the file as it's saved on the bucket on Amazon S3.</param>
        /// <param name="expiresInMinutes">The number of minutes until the download URL will expire, after that a new request to download needs to be issued.</param>
        /// <param name="onGetDownloadUrlHandler">The event handler that gets the result of the request. onGetDownloadUrlHandler is empty if the call was unsuccessful.</param>
        public void GetPreSignedURL(string bucketName, string key, int expiresInMinutes, S3GetDownloadUrlEventHandler onGetDownloadUrlHandler)
        {
            // No request is sent. The URL is signed locally with the client's credentials, so the
            // handler is called straight away, on this thread.
            GetPreSignedUrlRequest request = new GetPreSignedUrlRequest()
            {
                BucketName = bucketName,
                Key = key,
                Protocol = Protocol.HTTPS,
                Expires = DateTime.Now.AddMinutes(expiresInMinutes)
            };

            // Success is always reported as true. There is no null check on the handler, and a
            // failure while signing throws to the caller.
            onGetDownloadUrlHandler(true, key, m_client.GetPreSignedURL(request));
        }

        /// <summary>
        /// Returns the unsigned url of a file uploaded to a bucket on Amazon S3.
        /// IMPORTANT! THIS METHOD IS NOT PART OF THE AWS API!
        /// The unsigned url only works if the object has public access (EACLConfig is set to public).
        /// It works by using the key, which is local url don't the uploaded bucket name.
        /// For example if uploading an image to bucket mybucket with following key images/amazon.png,
        /// then the unsigned url would now be https://mybucket.s3.amazonaws.com/images/amazon.png
        /// The main advantage with unsigned urls are that they magnitudes quicker to create that signed URLs, which is
        /// something you need to use if you don't want public access that are working.
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetUnsignedUrl(string bucketName, string key)
        {
            return string.Format("https://{0}.s3.amazonaws.com/{1}", bucketName, key);
        }

        /// <summary>
        /// Sets access control to object.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="key">The name of the file as it's saved on the bucket on Amazon S3.</param>
        /// <param name="onACLHandler">The event handler that gets the result of the request. onACLHandler is empty if the call was unsuccessful. Remember to call GetACL() to check if the request went through on the server.</param>
        public void SetACL(string bucketName, string key, S3CannedACL cannedACL, S3SetACLEventHandler onACLHandler)
        {
            // Exactly one of CannedACL or AccessControlList is set per request. This overload
            // replaces the object's grants with a preset.
            PutACLRequest request = new PutACLRequest()
            {
                BucketName = bucketName,
                Key = key,
                CannedACL = cannedACL
            };

            // There is no try/catch here, unlike the other operations, so exceptions raised while
            // starting the request reach the caller.
            m_client.PutACL(request, ((response) =>
           {
               if (onACLHandler != null)
               {
                   onACLHandler(response != null, key);
               }
           }));
        }

        /// <summary>
        /// Set access control to object.
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="key">The name of the file as it's saved on the bucket on Amazon S3.</param>
        /// <param name="accessControList">The access control list that is to be be set to the object with the provided bucket name and key.</param>
        /// <param name="onACLHandler">The event handler that gets the result of the request. onACLHandler is empty if the call was unsuccessful. Remember to call GetACL() to check if the request went through on the server.</param>
        public void SetACL(string bucketName, string key, S3AccessControlList accessControList, S3SetACLEventHandler onACLHandler)
        {
            PutACLRequest request = new PutACLRequest()
            {
                BucketName = bucketName,
                Key = key,
                AccessControlList = accessControList
            };

            m_client.PutACL(request, ((response) =>
            {
                if (onACLHandler != null)
                {
                    onACLHandler(response != null, key);
                }
            }));
        }

        /// <summary>
        /// Get object's access control list (ACL)
        /// </summary>
        /// <param name="bucketName">The name of the bucket to upload to, must be in lowercase and not under 3 characters long. Source: http://docs.aws.amazon.com/AmazonS3/latest/dev/BucketRestrictions.html</param>
        /// <param name="key">The name of the file as it's saved on the bucket on Amazon S3.</param>
        /// <param name="onACLHandler">This event handler gets the object's acl as a return parameter (even if it's an empty object).</param>
        public void GetACL(string bucketName, string key, S3GetACLEventHandler onACLHandler)
        {
            GetACLRequest request = new GetACLRequest()
            {
                BucketName = bucketName,
                Key = key
            };

            m_client.GetACL(request, ((response) =>
            {
                if (onACLHandler != null)
                {
                    // On failure the handler receives null for the access list, not an empty list.
                    onACLHandler(response != null, key, response != null ? response.AccessControlList : null);
                }
            }));
        }

        private void OnUploadFileProgress(object sender, UploadProgressArgs e)
        {
            TransferUtilityUploadRequest request = sender as TransferUtilityUploadRequest;
            Debug.Log("Upload progress: " + request.Key + " -> " + e.PercentDone);
        }

        private void OnDownloadFileProgress(object sender, WriteObjectProgressArgs e)
        {
            Debug.Log("Download progress: " + e.Key + " -> " + e.PercentDone);
        }

        void OnDownloadDirectoryProgress(object sender, DownloadDirectoryProgressArgs e)
        {
            Debug.Log("Download directory progress: " + e.NumberOfFilesDownloaded + " / " + e.TotalNumberOfFiles);
        }

        void OnUploadDirectoryProgress(object sender, UploadDirectoryProgressArgs e)
        {
            Debug.Log("Upload directory progress: " + e.NumberOfFilesUploaded + " / " + e.TotalNumberOfFiles);
        }
    }
}
