/*
 * Unity component that wraps an S3 client as a scene-wide singleton for uploading files and byte
 * arrays to one bucket. Instance reuses a component on a GameObject with a fixed name, or else
 * creates the object and the component, and marks the object not to be saved with the scene. Init
 * must run before uploading: it stores the bucket name and credentials on that instance and starts
 * the wrapper's initialization, logging the outcome. Readiness checks and uploads go through the
 * wrapper's static Service.
 */
using UnityEngine;
using Velverix.AWS;

namespace ContentEngine.Unity
{
    public class S3Uploader : AmazonS3Wrapper
    {
        private static S3Uploader _instance;
        private static string goName = "S3Uploader";
       
        /// Instance
        public static S3Uploader Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Looking up by name lets an object already in the scene be reused instead of
                    // creating another.
                    var s = GameObject.Find(goName);
                    if(s != null && s.GetComponent<S3Uploader>() != null)
                    {
                        _instance = s.GetComponent<S3Uploader>();
                    }
                    else
                    {
                        var go = s;
                        if (go == null)
                        {
                            go = new GameObject();
                            go.name = goName;
                        }
                        _instance = go.AddComponent<S3Uploader>();
                    }
                    // DontSave keeps the object out of saved scenes.
                    _instance.gameObject.hideFlags = HideFlags.DontSave;
                }
                return _instance;
            }
            set
            {
                if (_instance != null)
                    _instance = value;
            }
        }

        public string bucketName;

        public static void Init(string bucketName, string accessKey, string secretKey)
        {
            Instance.bucketName = bucketName;
            Instance.m_accessKey = accessKey;
            Instance.m_secretKey = secretKey;

            // The callback only logs the result; callers check IsReady to learn whether the
            // service came up.
            Instance.Initialize((success) =>
            {
                if (success)
                    Debug.Log("AmazonS3 initialized!");
                else
                    Debug.LogError("AmazonS3 initialization failed!");
            });
        }

        public bool IsReady
        {
            get
            {
                return AmazonS3Wrapper.Service.IsInitialized;
            }
        }

        public void EditorUpdate()
        {
            AmazonS3Wrapper.Service.S3EditorUpdate();
        }

        public void UploadFile(string localPath, string bucketFilePath, S3UploadEventHandler handler)
        {
            // Uploads go to the bucket set by Init, and objects get the PublicRead canned ACL, so
            // anyone can read them.
            AmazonS3Wrapper.Service.UploadFile(this.bucketName, localPath, bucketFilePath, Amazon.S3.S3CannedACL.PublicRead, handler);
        }

        public void UploadBytes(byte[] bytes, string bucketFilePath, S3UploadEventHandler handler)
        {
            AmazonS3Wrapper.Service.UploadBytes(bucketName, bytes, bucketFilePath, Amazon.S3.S3CannedACL.PublicRead, handler);
        }
    }
}
