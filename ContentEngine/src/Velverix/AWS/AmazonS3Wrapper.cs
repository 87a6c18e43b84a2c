using UnityEngine;

namespace Velverix.AWS
{
    /// <summary>
    /// Base of the scripts that use S3: holds the credentials and region they connect with, and the
    /// one AmazonS3Utility they all share.
    /// </summary>
    public class AmazonS3Wrapper : MonoBehaviour
    {
        [SerializeField]
        protected string m_accessKey = string.Empty;
        [SerializeField]
        protected string m_secretKey = string.Empty;
        [SerializeField]
        protected EAWSRegion m_region = EAWSRegion.USEast1;

        private static AmazonS3Utility s_service;

        /// <summary>
        /// The shared utility, created on its own GameObject on first use.
        /// </summary>
        public static AmazonS3Utility Service
        {
            get
            {
                if (s_service == null)
                {
                    GameObject go = new GameObject("AmazonS3Utility");
                    go.hideFlags = HideFlags.DontSave;
                    s_service = go.AddComponent<AmazonS3Utility>();
                }
                return s_service;
            }
        }

        /// <summary>
        /// Initializes the shared utility with this script's credentials and region; the handler
        /// hears whether it is ready to use.
        /// </summary>
        public void Initialize(S3InitializeEventHandler onInitializeHandler)
        {
            Service.Initialize(m_accessKey, m_secretKey, m_region);

            if (onInitializeHandler != null)
            {
                onInitializeHandler(Service.IsInitialized);
            }
        }
    }
}
