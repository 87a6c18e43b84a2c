using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using Amazon.S3;
using Amazon.S3.Model;
using UnityEngine;

namespace Velverix.AWS
{
    /// <summary>
    /// ExecuteInEditMode lets Awake and Update run inside the editor as well as during play, so
    /// requests can be issued without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class AmazonS3Utility : MonoBehaviour
    {
        private string m_accessKey = string.Empty;
        private string m_secretKey = string.Empty;
        private EAWSRegion m_region = EAWSRegion.USEast1;

        private NETAWSS3 m_amazonS3Service;
        private StateMachine<EAmazonS3State> m_state = new StateMachine<EAmazonS3State>();

        /// <summary>
        /// This is the first time upload progress may be logged; it starts five seconds after the
        /// component is constructed, and Update moves it forward five seconds after each log.
        /// </summary>
        private DateTime nextUploadCheck = DateTime.UtcNow.AddSeconds(5);

        public AmazonS3Utility()
        {
        }

        /// <summary>
        /// The Amazon S3 Client Object
        /// Use this if you want to interact directly with the S3 Service
        /// This will be null if the object isn't initialized
        /// </summary>
        public IAmazonS3 Client
        {
            get
            {
                // Before Awake or CheckServiceCreated has run there is no service, and null is
                // returned instead of throwing.
                if (m_amazonS3Service != null)
                {
                    return m_amazonS3Service.Client;
                }
                return null;
            }
        }

        /// <summary>
        /// When the service exists its own flag is returned; the state-machine fallback below is
        /// used only while the service has not been created.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                if (m_amazonS3Service != null)
                {
                    return m_amazonS3Service.IsInitialized;
                }
                // This log runs on every read of the property while the service is null, so
                // polling it each frame fills the console.
                Debug.Log("CurrentState " + CurrentState);
                return CurrentState == EAmazonS3State.ReadyToUse;
            }
        }

        public EAmazonS3State CurrentState
        {
            get
            {
                // Before any state has been triggered the utility reports Dormant, so the state
                // checks in the public methods treat it as not ready.
                if (m_state.HasCurrentState == true)
                {
                    return m_state.CurrentStateType;
                }
                return EAmazonS3State.Dormant;
            }
        }

        public IEnumerable<string> FileDownloadsInProgress
        {
            get
            {
                // This returns null, not an empty sequence, until the service exists; Update
                // relies on that null check.
                if (m_amazonS3Service != null)
                {
                    return m_amazonS3Service.FileDownloadsInProgress;
                }
                return null;
            }
        }

        public IEnumerable<string> FileUploadsInProgress
        {
            get
            {
                if (m_amazonS3Service != null)
                {
                    return m_amazonS3Service.FileUploadsInProgress;
                }
                return null;
            }
        }

        public IEnumerable<string> DirectoryUploadsInProgress
        {
            get
            {
                if (m_amazonS3Service != null)
                {
                    return m_amazonS3Service.DirectoryUploadsInProgress;
                }
                return null;
            }
        }

        public IEnumerable<string> DirectoryDownloadsInProgress
        {
            get
            {
                if (m_amazonS3Service != null)
                {
                    return m_amazonS3Service.DirectoryDownloadsInProgress;
                }
                return null;
            }
        }

        /// <summary>
        /// Unity Method for initialization logic
        /// </summary>
        private void Awake()
        {
            CheckServiceCreated();
        }

        /// <summary>
        /// Makes sure the S3 Service is created
        /// </summary>
        public void CheckServiceCreated()
        {
            // The service and its states are created only once, so Awake, S3EditorUpdate and
            // Initialize can all call this without resetting an object that is already running.
            if (m_amazonS3Service == null)
            {
                m_amazonS3Service = new NETAWSS3();
                // States must be registered before TriggerState is used on them; Dormant is
                // entered last so the utility starts in a known idle state.
                m_state.AddState(EAmazonS3State.Dormant, null, null, null);
                // Entering Initializing starts the service connection through InitializingEnter,
                // which uses the credentials and region stored by Initialize.
                m_state.AddState(EAmazonS3State.Initializing, InitializingEnter, null, null);
                m_state.AddState(EAmazonS3State.ReadyToUse, null, null, null);
                // Entering Closing calls ClosingEnter, which asks the service to close and reports
                // back through OnClose.
                m_state.AddState(EAmazonS3State.Closing, ClosingEnter, null, null);
                m_state.TriggerState(EAmazonS3State.Dormant);
            }
        }

        /// <summary>
        /// The Editor Update call
        /// </summary>
        public void S3EditorUpdate()
        {
            CheckServiceCreated();
            Update();
        }

        /// <summary>
        /// Updates the AmazonS3Utility
        /// </summary>
        private void Update()
        {
            // The state machine is updated before the progress log so that any transition
            // triggered this frame is processed first.
            m_state.Update();
            if(FileUploadsInProgress != null)
            {
                // Progress is logged at most once every five seconds rather than every frame,
                // which keeps the console readable during long uploads.
                if(DateTime.UtcNow.CompareTo(nextUploadCheck)>0)
                {

                    foreach(string fileName in FileUploadsInProgress)
                    {

                        Debug.Log("<color=white>Uploading "+fileName+"...please wait...</color>");
                    }
                    // The next check is scheduled from the time of logging, not from the previous
                    // deadline, so a long stall never produces a burst of catch-up messages.
                    nextUploadCheck = DateTime.UtcNow.AddSeconds(5.0);
                }
            }
       }

        /// <summary>
        /// Initializes this AmazonS3 Utility
        /// </summary>
        /// <param name="accessKey">The 20 byte access key</param>
        /// <param name="secretKey">The 40 byte secret key</param>
        /// <param name="region">The region</param>
        public void Initialize(string accessKey, string secretKey, EAWSRegion region)
        {
            CheckServiceCreated();
            // Initialization is accepted only from Dormant. A second call while Initializing or
            // ReadyToUse is logged and ignored, and the stored credentials stay unchanged.
            if(CurrentState == EAmazonS3State.Dormant)
            {
                // The credentials must be stored before the state is triggered, because entering
                // Initializing reads them at once.
                m_accessKey = accessKey;
                m_secretKey = secretKey;
                m_region = region;
                m_state.TriggerState(EAmazonS3State.Initializing);
            }
            else
            {
                ShowErrorMessage(EAmazonS3State.Initializing, CurrentState, EAmazonS3State.Dormant);
            }
        }

        /// <summary>
        /// Closes this AmazonS3Utility
        /// </summary>
        public void Close()
        {
            // Closing is accepted only from ReadyToUse; a call in any other state is logged and
            // has no other effect.
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_state.TriggerState(EAmazonS3State.Closing);
            }
            else
            {
                ShowErrorMessage(EAmazonS3State.Closing, CurrentState, EAmazonS3State.ReadyToUse);
            }
        }

        /// <summary>
        /// Lists the buckets associated with this access/secret key pair
        /// </summary>
        /// <param name="onListBucketsHandler">Delegate to call when completed</param>
        public void ListBuckets(S3ListBucketsEventHandler onListBucketsHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.ListBuckets(onListBucketsHandler);
            }
            else
            {
                ShowNotReadyToUseError("ListBuckets", CurrentState);
                // When the utility is not ready, the handler is still called with false and a null
                // list, so callers waiting on the callback are never left hanging.
                if(onListBucketsHandler != null)
                {
                    onListBucketsHandler(false, null);
                }
            }
        }

        /// <summary>
        /// Creates a bucket with the specified if its available
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="onCreateBucketHandler">Delegat to call when completed</param>
        public void CreateBucket(string bucketName, S3CreateBucketEventHandler onCreateBucketHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.CreateBucket(bucketName, onCreateBucketHandler);
            }
            else
            {
                ShowNotReadyToUseError("CreateBucket", CurrentState);
                if(onCreateBucketHandler != null)
                {
                    // On refusal the handler receives the requested bucket name, which lets
                    // callers match the failure to their request.
                    onCreateBucketHandler(false, bucketName);
                }
            }
        }

        /// <summary>
        /// Deletes an object in a bucket
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="objectName">The name of the object to delete</param>
        /// <param name="onDeleteObjectHandler">Delegate to call when completed</param>
        public void DeleteFile(string bucketName, string objectName, S3DeleteFileEventHandler onDeleteObjectHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.DeleteFile(bucketName, objectName, onDeleteObjectHandler);
            }
            else
            {
                ShowNotReadyToUseError("DeleteFile", CurrentState);
                if(onDeleteObjectHandler != null)
                {
                    // On refusal the handler is given the object name rather than the bucket name.
                    onDeleteObjectHandler(false, objectName);
                }
            }
        }

        /// <summary>
        /// Deletes a bucket
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="onDeleteBucketHandler">Delegate to call when completed</param>
        public void DeleteBucket(string bucketName, S3DeleteBucketEventHandler onDeleteBucketHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.DeleteBucket(bucketName, onDeleteBucketHandler);
            }
            else
            {
                ShowNotReadyToUseError("DeleteBucket", CurrentState);
                if(onDeleteBucketHandler != null)
                {
                    onDeleteBucketHandler(false, bucketName);
                }
            }
        }

        /// <summary>
        /// Lists the objects in a bucket
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="onListObjectsHandler">Delegate to call when completed</param>
        public void ListObjectsInBucket(string bucketName, S3ListObjectsEventHandler onListObjectsHandler)
        {
            // A null prefix is passed to list every object in the bucket.
            ListObjectsInBucket(bucketName, null, onListObjectsHandler);
        }

        /// <summary>
        /// Lists the objects in a bucket
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="searchPrefix">Only objects with this string at the beginning of their name will be included in the list</param>
        /// <param name="onListObjectsHandler">Delegate to call when completed</param>
        public void ListObjectsInBucket(string bucketName, string searchPrefix, S3ListObjectsEventHandler onListObjectsHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.ListObjectsInBucket(bucketName, searchPrefix, onListObjectsHandler);
            }
            else
            {
                ShowNotReadyToUseError("ListObjectsInBucket", CurrentState);
                if(onListObjectsHandler != null)
                {
                    // On refusal the handler gets false, the bucket name and a null object list.
                    onListObjectsHandler(false, bucketName, null);
                }
            }
        }

        /// <summary>
        /// Uploads a byte array to a bucket in S3
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="bytes">The data to upload</param>
        /// <param name="key">The key (filename) of the uploaded data</param>        
        /// <param name="onUploadHandler">Delegate to call when completed</param>
        public void UploadBytes(string bucketName, byte[] bytes, string key, S3UploadEventHandler onUploadHandler)
        {
            // Byte uploads default to a private ACL when none is given.
            UploadBytes(bucketName, bytes, key, S3CannedACL.Private, onUploadHandler);
        }

        /// <summary>
        /// Uploads a byte array to a bucket in S3
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="bytes">The data to upload</param>
        /// <param name="key">The key (filename) of the uploaded data</param>
        /// <param name="cannedACL">Initial AccessControlList for the file</param>
        /// <param name="onUploadHandler">Delegate to call when completed</param>
        public void UploadBytes(string bucketName, byte[] bytes, string key, S3CannedACL cannedACL, S3UploadEventHandler onUploadHandler)
        {
            // The byte array is wrapped in a MemoryStream and sent through the stream path, so
            // byte uploads get the same state check, canned ACL and callback handling as stream
            // uploads.
            UploadStream(bucketName, new MemoryStream(bytes), key, cannedACL, onUploadHandler);
        }

        /// <summary>
        /// Uploads a data from a stream to a bucket in S3
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="stream">The stream to upload</param>
        /// <param name="key">The key (filename) of the uploaded data</param>        
        /// <param name="onUploadHandler">Delegate to call when completed</param>
        public void UploadStream(string bucketName, Stream stream, string key, S3UploadEventHandler onUploadHandler)
        {
            // Stream uploads default to a private ACL when none is given.
            UploadStream(bucketName, stream, key, Amazon.S3.S3CannedACL.Private, onUploadHandler);
        }

        /// <summary>
        /// Uploads a data from a stream to a bucket in S3
        /// </summary>
        /// <param name="bucketName">The unique bucket name</param>
        /// <param name="stream">The stream to upload</param>
        /// <param name="key">The key (filename) of the uploaded data</param>
        /// <param name="cannedACL">Initial AccessControlList for the file</param>
        /// <param name="onUploadHandler">Delegate to call when completed</param>
        public void UploadStream(string bucketName, Stream stream, string key, S3CannedACL cannedACL, S3UploadEventHandler onUploadHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                // The caller's handler is wrapped so that a null handler is never invoked; the
                // service always receives a non-null delegate.
                m_amazonS3Service.UploadStream(bucketName, stream, key, cannedACL, new S3UploadEventHandler((success, uploadKey) =>
                {
                    if (onUploadHandler != null)
                    {
                        onUploadHandler(success, uploadKey);
                    }
                }));
            }
            else
            {
                // Refused stream uploads are logged under the action name "UploadFile", the same
                // name used by file uploads.
                ShowNotReadyToUseError("UploadFile", CurrentState);
                if(onUploadHandler != null)
                {
                    // On refusal the handler receives the key that was requested.
                    onUploadHandler(false, key);
                }
            }
        }

        /// <summary>
        /// Uploads a file to an S3 bucket
        /// </summary>
        /// <param name="bucketName">The unique name for a bucket</param>
        /// <param name="filePath">The path to the file on disk</param>
        /// <param name="key">The name of the file or "key" in S3</param>
        /// <param name="onUploadHandler">Delegate to call when completed</param>
        public void UploadFile(string bucketName, string filePath, string key, S3UploadEventHandler onUploadHandler)
        {
            // File uploads default to a private ACL when none is given.
            UploadFile(bucketName, filePath, key, S3CannedACL.Private, onUploadHandler);
        }

        /// <summary>
        /// Uploads a file to an S3 bucket
        /// </summary>
        /// <param name="bucketName">The unique name for a bucket</param>
        /// <param name="filePath">The path to the file on disk</param>
        /// <param name="key">The name of the file or "key" in S3</param>
        /// <param name="cannedACL">Initial AccessControlList for the file</param>
        /// <param name="onUploadHandler">Delegate to call when completed</param>
        public void UploadFile(string bucketName, string filePath, string key, S3CannedACL cannedACL, S3UploadEventHandler onUploadHandler)
        {
            if (CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.UploadFile(bucketName, filePath, key, cannedACL, new S3UploadEventHandler((success, uploadKey) =>
                {
                    if(onUploadHandler != null)
                    {
                        onUploadHandler(success, uploadKey);
                    }
                }));
            }
            else
            {
                ShowNotReadyToUseError("UploadFile", CurrentState);
                if(onUploadHandler != null)
                {
                    onUploadHandler(false, key);
                }
            }
        }

        /// <summary>
        /// Uploads an entire directory to an S3 bucket
        /// </summary>
        /// <param name="bucketName">The unique name of the bucket</param>
        /// <param name="uploadPath">The name of the sub-directory to upload the file to (if any)</param>
        /// <param name="directoryPath">The full path to the source directory on disk</param>
        /// <param name="recursively">If true, will recursively upload a directory and all sub-directories, otherwise searchPattern can control for what should be uploaded</param>
        /// <param name="searchPattern">The pattern used to search for the files to be uploaded, used only if recursively is false</param>
        /// <param name="onUploadDirectoryHandler">Delegate to call when completed</param>
        public void UploadDirectory(string bucketName, string uploadPath, string directoryPath, bool recursively, string searchPattern, S3UploadDirectoryEventHandler onUploadDirectoryHandler)
        {
            // Directory uploads default to a private ACL when none is given.
            UploadDirectory(bucketName, uploadPath, directoryPath, recursively, searchPattern, S3CannedACL.Private, onUploadDirectoryHandler);
        }

        /// <summary>
        /// Uploads an entire directory to an S3 bucket
        /// </summary>
        /// <param name="bucketName">The unique name of the bucket</param>
        /// <param name="uploadPath">The name of the sub-directory to upload the file to (if any)</param>
        /// <param name="directoryPath">The full path to the source directory on disk</param>
        /// <param name="recursively">If true, will recursively upload a directory and all sub-directories, otherwise searchPattern can control for what should be uploaded</param>
        /// <param name="searchPattern">The pattern used to search for the files to be uploaded, used only if recursively is false</param>
        /// <param name="cannedACL">Default AccessControlList for the file</param>
        /// <param name="onUploadDirectoryHandler">Delegate to call when completed</param>
        public void UploadDirectory(string bucketName, string uploadPath, string directoryPath, bool recursively, string searchPattern, S3CannedACL cannedACL, S3UploadDirectoryEventHandler onUploadDirectoryHandler)
        {
            if (CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.UploadDirectory(bucketName, uploadPath, directoryPath, recursively, searchPattern, cannedACL, new S3UploadDirectoryEventHandler((success, uploadedDirectoryPath) =>
                {
                    if(onUploadDirectoryHandler != null)
                    {
                        onUploadDirectoryHandler(success, uploadedDirectoryPath);
                    }
                }));
            }
            else
            {
                ShowNotReadyToUseError("UploadDirectory", CurrentState);
                if(onUploadDirectoryHandler != null)
                {
                    // On refusal the handler receives the local directory path, not a key.
                    onUploadDirectoryHandler(false, directoryPath);
                }
            }
        }

        /// <summary>
        /// Downloads the contents of an S3 key to a stream
        /// </summary>
        /// <param name="bucketName">The unique name of the bucket</param>
        /// <param name="key">The key (file) to download</param>
        /// <param name="onDownloadStreanEventHandler">Delegate to call when completed</param>
        public void DownloadStream(string bucketName, string key, S3DownloadStreamEventHandler onDownloadStreanEventHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.DownloadStream(bucketName, key, onDownloadStreanEventHandler);
            }
            else
            {
                ShowNotReadyToUseError("DownloadStream", CurrentState);
                if(onDownloadStreanEventHandler != null)
                {
                    // Here the key comes first and the stream is null, unlike the other handlers,
                    // which take a success flag first.
                    onDownloadStreanEventHandler(key, null);
                }
            }
        }

        /// <summary>
        /// Downloads an entire directory from an S3 bucket
        /// </summary>
        /// <param name="bucketName">The unique name of the bucket</param>
        /// <param name="s3DirectoryPath">The Directory (key prefix) of the directory to download from the S3 bucket</param>
        /// <param name="savePath">The full path to where the downloaded directory will be saved.  If the the full path does not exist, the path will be created.</param>
        /// <param name="recursive">True to recursively download the directory and its sub-directories, false to only download the files and not any contained directories</param>
        /// <param name="onDownloadDirectoryEventHandler">The delegate to call once the directory has been downloaded</param>
        public void DownloadDirectory(string bucketName, string s3DirectoryPath, string savePath, bool recursive, S3DownloadDirectoryEventHandler onDownloadDirectoryEventHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.DownloadDirectory(bucketName, s3DirectoryPath, savePath, recursive, onDownloadDirectoryEventHandler);
            }
            else
            {
                ShowNotReadyToUseError("DownloadDirectory", CurrentState);
                if(onDownloadDirectoryEventHandler != null)
                {
                    // On refusal the handler receives the S3 directory path rather than the local
                    // save path.
                    onDownloadDirectoryEventHandler(false, s3DirectoryPath);
                }
            }
        }

        /// <summary>
        /// Downloads a file from an S3 bucket
        /// </summary>
        /// <param name="bucketName">The unique name of the bucket</param>
        /// <param name="key">The name of the file or "key" to download</param>
        /// <param name="destinationPath">The path to where the file will be saved on disk.  If the path doesn't exist it will be created.</param>
        /// <param name="onDownloadFileEventHandler">The delegate to call when completed</param>
        public void DownloadFile(string bucketName, string key, string destinationPath, S3DownloadFileEventHandler onDownloadFileEventHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                // The caller's handler is wrapped so that a null handler is never invoked.
                m_amazonS3Service.DownloadFile(bucketName, key, destinationPath, new S3DownloadFileEventHandler((success, downloadKey) =>
                {
                    if(onDownloadFileEventHandler != null)
                    {
                        onDownloadFileEventHandler(success, downloadKey);
                    }
                }));
            }
            else
            {
                ShowNotReadyToUseError("DownloadFile", CurrentState);
                if(onDownloadFileEventHandler != null)
                {
                    // On refusal the handler receives the key that was requested.
                    onDownloadFileEventHandler(false, key);
                }
            }
        }

        /// <summary>
        /// Sets the Amazon defined ACL for an object
        /// </summary>
        /// <param name="bucketName">The name of the bucket</param>
        /// <param name="key">The key (file) to SetAcL</param>
        /// <param name="cannedACL">The Amazon defined ACL to set</param>
        /// <param name="onACLHandler">Delegate to call when completed</param>
        public void SetACL(string bucketName, string key, S3CannedACL cannedACL, S3SetACLEventHandler onACLHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.SetACL(bucketName, key, cannedACL, onACLHandler);
            }
            else
            {
                // On refusal this only logs; the handler is not invoked.
                ShowNotReadyToUseError("SetACL", CurrentState);
            }
        }

        /// <summary>
        /// Sets the S3AccessControlList for an object
        /// </summary>
        /// <param name="bucketName">The name of the bucket</param>
        /// <param name="key">The key (file) to SetACL</param>
        /// <param name="accessControlList">The S3AccessControlList to set</param>
        /// <param name="onACLHandler">Delegate to call when completed</param>
        public void SetFileACL(string bucketName, string key, S3AccessControlList accessControlList, S3SetACLEventHandler onACLHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.SetACL(bucketName, key, accessControlList, onACLHandler);
            }
            else
            {
                // On refusal this only logs; the handler is not invoked.
                ShowNotReadyToUseError("SetFileACL", CurrentState);
            }
        }

        /// <summary>
        /// Gets the the S3AccessControlList for an object
        /// </summary>
        /// <param name="bucketName">The name of the bucket</param>
        /// <param name="key">The key (file) to get the S3AccessControlList for</param>
        /// <param name="onACLHandler">Delegate to call when completed</param>
        public void GetACL(string bucketName, string key, S3GetACLEventHandler onACLHandler)
        {
            if(CurrentState == EAmazonS3State.ReadyToUse)
            {
                m_amazonS3Service.GetACL(bucketName, key, onACLHandler);
            }
            else
            {
                // On refusal this only logs; the handler is not invoked.
                ShowNotReadyToUseError("GetACL", CurrentState);
            }
        }

        /// <summary>
        /// Creates the download link to give to a user so they can download the object manually
        /// </summary>
        /// <param name="bucketName">The name of the bucket</param>
        /// <param name="key">The key (file) to get the download URL for</param>
        /// <param name="expiresInMinutes">How long the download URL is valid for in minutes</param>
        /// <param name="onGetDownloadUrlHandler">Delegate to call when completed</param>
        [Obsolete("Use GetPreSignedURL instead")]
        public void GetDownloadUrl(string bucketName, string key, int expiresInMinutes, S3GetDownloadUrlEventHandler onGetDownloadUrlHandler)
        {
            // This forwards the call unchanged, so expiry is still given in minutes.
            GetPreSignedURL(bucketName, key, expiresInMinutes, onGetDownloadUrlHandler);
        }

        /// <summary>
        /// Retrieves a structure that defines the who, what and for how long a given link should be visible for. 
        /// The structure also contains information relative to the regional location and endpoints for the file
        /// you are trying to locate for a user.
        /// 
        /// Pre-signed URLs are useful if you want your user/customer to be able to upload or download a specific object to
        /// or from an S3 bucket without requiring own to have AWS security credentials or permissions.
        /// </summary>
        /// <param name="bucketName">The name of the bucket</param>
        /// <param name="key">The key (file) to get the Pre-Signed URL for</param>
        /// <param name="expiresInMinutes">How long the download URL is valid for in minutes</param>
        /// <param name="onGetDownloadUrlHandler">Delegate to call when completed</param>
        public void GetPreSignedURL(string bucketName, string key, int expiresInMinutes, S3GetDownloadUrlEventHandler onGetDownloadUrlHandler)
        {
            // This runs the request in every state except Dormant, Initializing and Closing, so
            // with the current four states it matches the ReadyToUse check used elsewhere. A state
            // added to EAmazonS3State later would pass this test but be refused by the other
            // methods.
            if (CurrentState != EAmazonS3State.Dormant
                && CurrentState != EAmazonS3State.Initializing
                && CurrentState != EAmazonS3State.Closing)
            {
                m_amazonS3Service.GetPreSignedURL(bucketName, key, expiresInMinutes, onGetDownloadUrlHandler);
            }
            else
            {
                ShowNotReadyToUseError("GetPreSignedURL", CurrentState);
                if (onGetDownloadUrlHandler != null)
                {
                    // On refusal the handler receives false, the key and a null URL.
                    onGetDownloadUrlHandler(false, key, null);
                }
            }
        }


        /// <summary>
        /// Generates an unsigned S3 URL for a particular bucket
        /// </summary>
        /// <param name="bucketName">The name of the bucket</param>
        /// <param name="key">The key (file) of the object</param>
        /// <returns>The unsigned URL</returns>
        public string GetUnsignedUrl(string bucketName, string key)
        {
            // This static call does not check the state, so it works even before Initialize has
            // been called.
            return NETAWSS3.GetUnsignedUrl(bucketName, key);
        }

        /// <summary>
        /// The currentAction text is supplied by each caller, so the logged name can differ from
        /// the method's own name.
        /// </summary>
        private void ShowNotReadyToUseError(string currentAction, EAmazonS3State currentState)
        {
            Debug.LogError("(Velverix)AmazonS3Utility - Cannot perform action:" + currentAction + " while AmazonS3Utility is in state: " + currentState.ToString());
        }

        private void ShowErrorMessage(EAmazonS3State failedToEnter)
        {
            Debug.LogError("(Velverix)AmazonS3Utility - Failed to enter state: " + failedToEnter.ToString());
        }

        /// <summary>
        /// The log names the requested state, the current state and the state that was required,
        /// for example "Closing", "Dormant" and "ReadyToUse".
        /// </summary>
        private void ShowErrorMessage(EAmazonS3State desiredState, EAmazonS3State currentState, EAmazonS3State shouldBeIn)
        {
            Debug.LogError("(Velverix)AmazonS3Utility - Cannot enter desired state: " + desiredState.ToString() + " while in current state:" + currentState.ToString() + ". It should be in state:" + shouldBeIn.ToString());
        }

        private void InitializingEnter()
        {
            // The service reports back through OnInitialize, which moves the state machine on to
            // ReadyToUse or back to Dormant.
            m_amazonS3Service.Initialize(m_accessKey, m_secretKey, m_region, OnInitialize);
        }

        private void ClosingEnter()
        {
            // The service reports back through OnClose, which decides whether the utility returns
            // to Dormant or stays in ReadyToUse.
            m_amazonS3Service.Close(OnClose);
        }

        /// <summary>
        /// On success the utility becomes ReadyToUse. On failure it returns to Dormant, so
        /// Initialize can be called again with other credentials.
        /// </summary>
        private void OnInitialize(bool success)
        {
            if(success == true)
            {
                m_state.TriggerState(EAmazonS3State.ReadyToUse);
            }
            else
            {
                ShowErrorMessage(EAmazonS3State.Initializing);
                m_state.TriggerState(EAmazonS3State.Dormant);
            }
        }
        
        /// <summary>
        /// A successful close returns the utility to Dormant so it can be initialized again. A
        /// failed close puts it back into ReadyToUse, so requests keep working with the existing
        /// connection.
        /// </summary>
        private void OnClose(bool success)
        {
            if(success == true)
            {
                m_state.TriggerState(EAmazonS3State.Dormant);
            }
            else
            {
                ShowErrorMessage(EAmazonS3State.Dormant);
                m_state.TriggerState(EAmazonS3State.ReadyToUse);
            }
        }
    }
}
