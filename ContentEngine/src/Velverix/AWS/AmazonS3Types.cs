using System.Collections.Generic;
using System.IO;
using Amazon.S3.Model;

namespace Velverix.AWS
{
    /// <summary>
    /// A callback without arguments, used by the state machine for state enter, update and leave.
    /// </summary>
    public delegate void ActionEventHandler();

    public delegate void S3InitializeEventHandler(bool success);
    public delegate void S3CloseEventHandler(bool success);
    public delegate void S3ListBucketsEventHandler(bool success, List<string> bucketNames);
    public delegate void S3CreateBucketEventHandler(bool success, string bucketName);
    public delegate void S3DeleteBucketEventHandler(bool success, string bucketName);
    public delegate void S3ListObjectsEventHandler(bool success, string bucketName, List<string> objectKeys);
    public delegate void S3DeleteFileEventHandler(bool success, string objectName);
    public delegate void S3UploadEventHandler(bool success, string key);
    public delegate void S3UploadDirectoryEventHandler(bool success, string directoryPath);
    public delegate void S3DownloadStreamEventHandler(string key, Stream stream);
    public delegate void S3DownloadFileEventHandler(bool success, string key);
    public delegate void S3DownloadDirectoryEventHandler(bool success, string directoryPath);
    public delegate void S3SetACLEventHandler(bool success, string key);
    public delegate void S3GetACLEventHandler(bool success, string key, S3AccessControlList accessControlList);
    public delegate void S3GetDownloadUrlEventHandler(bool success, string key, string url);

    /// <summary>
    /// The states of AmazonS3Utility: it is initialized from Dormant and closed from ReadyToUse.
    /// </summary>
    public enum EAmazonS3State
    {
        Dormant,
        Initializing,
        ReadyToUse,
        Closing
    }

    /// <summary>
    /// The regions NETAWSS3.GetRegionEndpoint maps onto the SDK's endpoints.
    /// </summary>
    public enum EAWSRegion
    {
        APNortheast1,
        APSoutheast1,
        APSoutheast2,
        EUWest1,
        SAEast1,
        USEast1,
        USWest1,
        USWest2
    }
}
