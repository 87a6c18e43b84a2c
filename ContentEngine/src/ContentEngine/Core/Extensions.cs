using System;
using System.Collections.Generic;
using System.IO;

namespace ContentEngine.Core
{
    /// <summary>
    /// Provides extensions for common functions.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Copies the current stream to a target stream.
        /// </summary>
        /// <param name="source">Current stream.</param>
        /// <param name="target">Target stream.</param>
        public static void CopyTo(this Stream source, Stream target)
        {
            int c;
            // ReadByte yields 0-255 per byte and -1 only at end of stream, so the int result must
            // be checked before casting to byte. Copying starts at the source's current position.
            while ((c = source.ReadByte()) != -1)
            {
                target.WriteByte((byte)c);
            }
        }
    }

    public class FileExtensions
    {
        public List<string> AcceptedExtensions { get; private set; }

        /// <summary>
        /// Returns true if the given extension is valid for this extension set.
        /// </summary>
        /// <param name="extension">The extension to check.</param>
        /// <returns>Indicates if the given extension is valid for this type.</returns>
        public bool IsAccepted(string extension)
        {
            // Entries are stored lowercase, so matching ignores case. Input with a leading dot is
            // compared whole, so ".a.jpg" does not match.
            if (extension.StartsWith("."))
                return AcceptedExtensions.Contains(extension.ToLower());

            // just in case they didn't include the "."
            string[] parts = extension.Split('.');
            // Only the text after the last dot counts, so "photo.JPG" and "jpg" both become
            // ".jpg", and "a.tar.gz" becomes ".gz". An empty string becomes "." and matches
            // nothing.
            string newExt = "." + parts[parts.Length - 1].ToLower();
            return AcceptedExtensions.Contains(newExt);
        }

        /// <summary>
        /// Tries to find a matching type from the extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public static string GetTypeFromExtension(string extension)
        {
            // Returned when no set accepts the extension.
            string t = "na";

            // The sets share no extensions, so the check order does not change the result.
            if (FileExtensions.Document.IsAccepted(extension)) return "Document";
            else if (FileExtensions.Image.IsAccepted(extension)) return "Image";
            else if (FileExtensions.Video.IsAccepted(extension)) return "Video";

            return t;
        }

        /// <summary>
        /// Accepted document types.
        /// </summary>
        public static FileExtensions Document
        {
            get
            {
                // Each access builds a new list, so changes one caller makes to AcceptedExtensions
                // are not seen by others.
                return new FileExtensions()
                {
                    AcceptedExtensions = new List<string>()
                    {
                        ".doc",
                        ".docx",
                        ".xls",
                        ".xlsx",
                        ".ppt",
                        ".pptx",
                        ".pdf",
                    }
                };
            }
        }

        /// <summary>
        /// Accepted video types.
        /// </summary>
        public static FileExtensions Video
        {
            get
            {
                return new FileExtensions()
                {
                    AcceptedExtensions = new List<string>()
                    {
                        ".wmv",
                        ".mp4",
                        ".avi",
                        ".mov",
                        ".flv",
                    }
                };
            }
        }

        /// <summary>
        /// Accepted image types.
        /// </summary>
        public static FileExtensions Image
        {
            get
            {
                return new FileExtensions()
                {
                    AcceptedExtensions = new List<string>()
                    {
                        ".gif",
                        ".jpeg",
                        ".jpg",
                        ".jif",
                        ".jfif",
                        ".png",
                        ".tif",
                        ".tiff",
                    }
                };
            }
        }

    }
}
