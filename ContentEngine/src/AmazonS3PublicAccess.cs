/*
 * A sample Unity component that, after its S3 service initializes, makes sure a named bucket
 * exists, uploads a small HTML file under a fixed key and shows a link to it. Awake chains
 * initialize, list buckets and create bucket through callbacks that only update the status text
 * and flags. OnGUI reads those flags each frame to decide which controls to draw. The
 * always-public toggle chooses between a public-read object with a direct unsigned URL and a
 * private object reached through a pre-signed URL.
 */
using System.Collections.Generic;

using Amazon.S3;

using UnityEngine;
using Velverix.AWS;

public class AmazonS3PublicAccess : AmazonS3Wrapper
{
    public string m_bucketName = string.Empty;

    public string m_fileKey = "myHTMLFile";

    public int m_guiWidth = 400;

    private string m_info = string.Empty;
    private string m_filePath = string.Empty;

    private bool m_bucketExists = false;
    private bool m_preparingFile = false;
    private bool m_generatingURL = false;
    private bool m_fileExists = false;
    private bool m_allwaysPublic = false;

    private string m_publicURL = string.Empty;

    void Awake()
    {
        // UploadTestFile writes this file only when it is missing, so a file left from an earlier
        // run is reused.
        m_filePath = Application.persistentDataPath + "/test.html";

        m_info = "Initializing...";

        Initialize((bool success) =>
        {
            if (success)
            {
                m_info = "Listing buckets...";

                Service.ListBuckets((bool listBucketsSuccess, List<string> availableBuckets) =>
                {
                    if (!listBucketsSuccess)
                    {
                        m_info = "Failed to list buckets!";
                        return;
                    }

                    // The configured name must match exactly and case-sensitively; otherwise the
                    // bucket is created.
                    m_bucketExists = availableBuckets.Contains(m_bucketName);

                    if (!m_bucketExists)
                    {
                        m_info = "Specified bucket does not exist, creating...";

                        Service.CreateBucket(m_bucketName, (bool createBucketSuccess, string bucketName) =>
                        {
                            if (!createBucketSuccess)
                            {
                                m_info = "Failed to create bucket!";
                                return;
                            }

                            m_info = "Initialization done!";
                            m_bucketExists = true;

                        });

                    }
                    else
                    {
                        m_info = "Initialization done!";
                    }

                });

            }
            else
            {
                m_info = "Initialization failed!";
            }

        });
    }

    void OnGUI()
    {
        // The box starts 10 pixels left of the screen and 15 above it and is 20 pixels wider than
        // the screen, so its borders fall outside the screen.
        GUI.Box(new Rect(-10, -15, Screen.width + 20, 70), "\n\nAMAZON S3 - PUBLIC ACCESS SAMPLE");

        // Centres a column m_guiWidth wide; a 1280-pixel screen with width 400 gives x = 440.
        GUILayout.BeginArea(new Rect((Screen.width - m_guiWidth) * 0.5f, 100, m_guiWidth, Screen.height));

        GUILayout.Label("Status: " + m_info);

        if (m_bucketExists)
        {
            if (!m_preparingFile)
            {
                GUILayout.Label("Toggle always public true/false.\nSet it to TRUE to upload the file with PUBLIC access, use this for files that should ALWAYS be accessible by everyone.\nSet it to FALSE and use the \"Generate Public Access URL\" to create an URL that expires after X minutes.");

                if (GUILayout.Button("Always public is: " + m_allwaysPublic))
                {
                    m_allwaysPublic = !m_allwaysPublic;
                }
            }

            // Each button call comes after its flag checks, so a button is drawn only when those
            // checks hold. Prepare File appears while the file is not known to exist, and Get URL
            // appears once it does.
            if (!m_fileExists && !m_preparingFile && GUILayout.Button("Prepare File"))
            {
                PrepareFile();
            }
            else if (m_fileExists && !m_generatingURL && GUILayout.Button("Get URL"))
            {
                GetURL();
            }

            if (m_publicURL.Length > 0)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("URL: ");
                GUILayout.TextArea(m_publicURL);
                GUILayout.EndHorizontal();
            }
        }

        GUILayout.EndArea();
    }

    void GetURL()
    {
        if (m_allwaysPublic)
        {
            // The URL is returned at once with no callback; it only gives access when the object
            // was stored as public-read.
            m_publicURL = Service.GetUnsignedUrl(m_bucketName, m_fileKey);
            m_info = "Got URL!";
        }
        else
        {
            m_info = "Getting URL...";
            // The callback's key is compared with m_fileKey, so a result for another object is
            // reported as a failure and not shown.
            Service.GetPreSignedURL(m_bucketName, m_fileKey, 15, (bool success, string key, string downloadUrl) =>
            {
                if (success && key == m_fileKey)
                {
                    m_info = "Got URL!";
                    m_publicURL = downloadUrl;
                }
                else
                {
                    m_info = "Failed to get URL!";
                }

            });
        }
    }

    void PrepareFile()
    {
        // The flag is set before listing so the Prepare File button and the toggle are hidden
        // while requests are in flight.
        m_preparingFile = true;
        m_info = "Preparing file...";

        Service.ListObjectsInBucket(m_bucketName, (bool success, string bucketName, List<string> objectsInBucket) =>
        {
            if (success)
            {
                m_fileExists = objectsInBucket.Contains(m_fileKey);

                if (!m_fileExists)
                {
                    UploadTestFile();
                }
                else
                {
                    // An existing object keeps its content and only has its ACL switched to match
                    // the current toggle.
                    Service.SetACL(m_bucketName, m_fileKey, m_allwaysPublic ? S3CannedACL.PublicRead : S3CannedACL.Private,(bool setACLSuccess, string key) =>
                    {
                        if (setACLSuccess)
                        {
                            m_info = "File permissions updated!";
                        }
                        else
                        {
                            m_info = "File permissions failed to update!";
                        }
                    });
                }
            }
            else
            {
                m_preparingFile = false;
                m_info = "Failed to list objects in bucket!";
            }

        });
    }

    void UploadTestFile()
    {
        m_info = "Uploading file...";

        // The test file is written only if absent, so later runs upload whatever is already at
        // that path.
        if (!System.IO.File.Exists(m_filePath))
        {
            string fileContent = "<html><head><title>AWS S3 Test File</title></head><body>Hellu <b>hellu!</b><br>This is a test html file!</body</html>"; 
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(m_filePath))
            {
                sw.Write(fileContent);
            }
        }

        Service.UploadFile(m_bucketName, m_filePath, m_fileKey, m_allwaysPublic ? S3CannedACL.PublicRead : S3CannedACL.Private, (bool success, string objectName) =>
        {
            // Clearing m_preparingFile shows the toggle again, and on success the button changes
            // to Get URL.
            m_fileExists = success;
            m_preparingFile = false;

            if (success)
            {
                m_info = "File uploaded!";
            }
            else
            {
                m_info = "Failed to upload file!";
            }

        });
    }
}
