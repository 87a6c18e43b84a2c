/*
 * Drives the AmazonS3PublicAccess sample component through its GUI buttons against a test S3
 * service. One test lets the sample create the bucket and upload the file itself; the other first
 * creates the bucket and a public file. Each step waits with Until for status text in
 * Host.GUITexts before pressing the next button, so presses follow the order the sample's state
 * needs.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Velverix.AWS;
using Xunit;

namespace Tests.S3
{
    [Collection("moto")]
    public class SampleTests : S3TestBase
    {
        /// <summary>
        /// Writes "test" into both private key fields by reflection; it is called while the
        /// GameObject is inactive so the keys are in place before the component runs.
        /// </summary>
        static void Credentials(AmazonS3Wrapper script)
        {
            foreach (var field in new[] { "m_accessKey", "m_secretKey" })
                typeof(AmazonS3Wrapper).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, "test");
        }

        static bool Shows(string text) { return Host.GUITexts.Contains(text); }

        [Fact]
        public void PublicAccessSample_CreatesTheBucketPreparesThePublicFileAndGivesItsUrl()
        {
            var go = new GameObject("Sample");
            // Kept inactive until the bucket name and keys are assigned, because activating the
            // object lets the sample start initializing.
            go.SetActive(false);
            var sample = go.AddComponent<AmazonS3PublicAccess>();
            sample.m_bucketName = Bucket;
            Credentials(sample);
            go.SetActive(true);
            Until(() => Shows("Status: Initialization done!"));
            Assert.Contains(Bucket, Buckets(AmazonS3Wrapper.Service));

            // The label shows the current setting, so this press must turn it to True before
            // Prepare File uploads.
            Host.PressGUIButton("Always public is: False");
            Until(() => Shows("Always public is: True"));
            Host.PressGUIButton("Prepare File");
            Until(() => Shows("Status: File uploaded!"));
            Assert.Equal(new[] { "myHTMLFile" }, Keys(AmazonS3Wrapper.Service));
            Host.PressGUIButton("Get URL");
            Until(() => Shows("https://" + Bucket + ".s3.amazonaws.com/myHTMLFile"));
        }

        [Fact]
        public void PublicAccessSample_PresignsAPrivateFileAndSwitchesTheAclOfOneThatExists()
        {
            AmazonS3Utility s3 = Ready();
            Await<bool>(done => s3.CreateBucket(Bucket, (ok, b) => done(ok)));
            // A bucket and a public-read file that already exist make the sample report a
            // permissions update instead of an upload.
            Await<bool>(done => s3.UploadBytes(Bucket, new byte[] { 1 }, "myHTMLFile", Amazon.S3.S3CannedACL.PublicRead, (ok, k) => done(ok)));
            var sample = new GameObject("Sample").AddComponent<AmazonS3PublicAccess>();
            sample.m_bucketName = Bucket;
            Until(() => Shows("Status: Initialization done!"));

            Host.PressGUIButton("Prepare File");
            Until(() => Shows("Status: File permissions updated!"));
            var acl = s3.Client.GetACLAsync(new Amazon.S3.Model.GetACLRequest { BucketName = Bucket, Key = "myHTMLFile" }).Result.AccessControlList;
            // A grant with a URI is a group grantee, such as all users; none remaining means the
            // file is now private.
            Assert.DoesNotContain(acl.Grants, g => g.Grantee.URI != null);
            Host.PressGUIButton("Get URL");
            // A presigned URL is path-style with a query string, unlike the plain virtual-host URL
            // in the first test.
            Until(() => Host.GUITexts.Any(t => t.Contains("/" + Bucket + "/myHTMLFile?")));
        }
    }
}
