// Stands in for the callback call shape the S3 scripts use (client.X(request, Action<XResponse>), transferUtility.X(request, Action<...>)), which no AWSSDK package has: each call goes on to the package's XAsync method.
using System;
using System.IO;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using UnityEngine;

namespace Amazon.S3
{
    /// <summary>
    /// The callback runs on the main thread (through AWSThreader, in a frame) with the response, or, when the call
    /// faulted, with null (false for a transfer); the fault is logged.
    /// </summary>
    public static class S3CallbackExtensions
    {
        public static void PutBucket(this IAmazonS3 client, PutBucketRequest request, Action<PutBucketResponse> callback) { Forward(client.PutBucketAsync(request), callback, null); }
        public static void DeleteBucket(this IAmazonS3 client, DeleteBucketRequest request, Action<DeleteBucketResponse> callback) { Forward(client.DeleteBucketAsync(request), callback, null); }
        public static void ListBuckets(this IAmazonS3 client, ListBucketsRequest request, Action<ListBucketsResponse> callback) { Forward(client.ListBucketsAsync(request), callback, null); }
        public static void ListObjects(this IAmazonS3 client, ListObjectsRequest request, Action<ListObjectsResponse> callback) { Forward(client.ListObjectsAsync(request), callback, null); }
        public static void DeleteObject(this IAmazonS3 client, DeleteObjectRequest request, Action<DeleteObjectResponse> callback) { Forward(client.DeleteObjectAsync(request), callback, null); }
        public static void DeleteObjects(this IAmazonS3 client, DeleteObjectsRequest request, Action<DeleteObjectsResponse> callback) { Forward(client.DeleteObjectsAsync(request), callback, null); }
        public static void PutACL(this IAmazonS3 client, PutACLRequest request, Action<PutACLResponse> callback) { Forward(client.PutACLAsync(request), callback, null); }
        public static void GetACL(this IAmazonS3 client, GetACLRequest request, Action<GetACLResponse> callback) { Forward(client.GetACLAsync(request), callback, null); }

        public static void Upload(this TransferUtility utility, TransferUtilityUploadRequest request, Action<bool> callback) { Forward(Done(utility.UploadAsync(request)), callback, false); }
        public static void UploadDirectory(this TransferUtility utility, TransferUtilityUploadDirectoryRequest request, Action<bool> callback) { Forward(Done(utility.UploadDirectoryAsync(request)), callback, false); }
        public static void Download(this TransferUtility utility, TransferUtilityDownloadRequest request, Action<bool> callback) { Forward(Done(utility.DownloadAsync(request)), callback, false); }
        public static void DownloadDirectory(this TransferUtility utility, TransferUtilityDownloadDirectoryRequest request, Action<bool> callback) { Forward(Done(utility.DownloadDirectoryAsync(request)), callback, false); }
        public static void OpenStream(this TransferUtility utility, TransferUtilityOpenStreamRequest request, Action<Stream> callback) { Forward(utility.OpenStreamAsync(request), callback, null); }

        static async Task<bool> Done(Task task) { await task; return true; }

        static void Forward<T>(Task<T> task, Action<T> callback, T onFault)
        {
            AWSThreader.Prepare();
            task.ContinueWith(t =>
            {
                if (t.Status != TaskStatus.RanToCompletion) Debug.LogError("(AWS) " + (t.Exception != null ? t.Exception.GetBaseException().Message : "request canceled"));
                T result = t.Status == TaskStatus.RanToCompletion ? t.Result : onFault;
                AWSThreader.QueueOnMainThread(() => callback(result));
            });
        }
    }
}
