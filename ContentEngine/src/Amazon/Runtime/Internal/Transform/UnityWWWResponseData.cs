/*
 * Adapts a finished Unity WWW request to the SDK's response interfaces, using the same lowercase
 * header dictionary and lazily built case-insensitive name set as the HTTP.Response adapter. No
 * numeric status is read from WWW here. Success and the status code come only from whether its
 * error string is empty, and the body stream is rebuilt from the response text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;


namespace Amazon.Runtime.Internal.Transform {
    internal class UnityWWWResponseData : IWebResponseData, IHttpResponseBody
    {
        UnityEngine.WWW m_response;
        string[] m_headerNames;
        HashSet<string> m_headerNamesSet;

        Dictionary<String, String> m_responseHeaders;

        public UnityWWWResponseData(UnityEngine.WWW response)
        {
            this.m_responseHeaders = new Dictionary<String, String>();

            m_response = response;
            this.m_responseHeaders.Clear();
            // Header values are copied as given; names that differ only in case would make Add
            // throw.
            foreach ( var pair in m_response.responseHeaders) {
                this.m_responseHeaders.Add(pair.Key.ToLower(), pair.Value);
            }
        }

        // The rest of the package's interface: the whole body is held, so the data is its own body.
        long IWebResponseData.ContentLength { get { return m_response.bytes.Length; } }
        /// <summary>
        /// A null or empty error counts as success, which matches StatusCode below.
        /// </summary>
        bool IWebResponseData.IsSuccessStatusCode { get { return string.IsNullOrEmpty(m_response.error); } }
        IHttpResponseBody IWebResponseData.ResponseBody { get { return this; } }
        System.Threading.Tasks.Task<Stream> IHttpResponseBody.OpenResponseAsync() { return System.Threading.Tasks.Task.FromResult(OpenResponse()); }
        void IDisposable.Dispose() { }

        public string ContentType
        {
            get
            {
                const string contentTypeHeader = "Content-Type";
                const string defaultContentType = "application/x-amz-json-1.0";
                if (!this.IsHeaderPresent(contentTypeHeader))
                {
                    return defaultContentType;
                }
                return this.GetHeaderValue(contentTypeHeader);
            }
        }

        public System.IO.Stream OpenResponse()
        {
            // The body comes from the decoded text, not from the raw bytes that ContentLength
            // measures.
            return GenerateStreamFromString(m_response.text);
        }

        public System.Net.HttpStatusCode StatusCode
        {
            get
            {
                // Only two codes are produced: 400 when WWW reports an error and 202 otherwise.
                if (!string.IsNullOrEmpty(m_response.error))
                    return HttpStatusCode.BadRequest;
                else
                    return HttpStatusCode.Accepted;
            }
        }

        public bool IsHeaderPresent(string headerName)
        {
            if (m_headerNamesSet == null)
                SetHeaderNames();
            return m_headerNamesSet.Contains(headerName);
        }

        public string[] GetHeaderNames()
        {
            if (m_headerNames == null)
                SetHeaderNames();
            return m_headerNames;
        }

        public string GetHeaderValue(string name)
        {
            // Lowercasing the name matches the constructor's keys; an absent header returns an
            // empty string.
            if (!m_responseHeaders.ContainsKey(name.ToLower()))
            {
                return String.Empty;
            }
            return m_responseHeaders[name.ToLower()];
        }

        private void SetHeaderNames()
        {
            m_headerNames = new String[this.m_responseHeaders.Count];
            int index = 0;
            foreach (var values in this.m_responseHeaders)
            {
                m_headerNames[index] = values.Key;
                index++;
            }            

            m_headerNamesSet = new HashSet<string>(m_headerNames, StringComparer.OrdinalIgnoreCase);
        }
        
        Stream GenerateStreamFromString(string s)
        {
            var stream = new System.IO.MemoryStream();
            var writer = new System.IO.StreamWriter(stream);
            // The text is written as UTF-8, the StreamWriter default. Flush pushes the bytes into
            // the stream, and rewinding to 0 lets the reader start at the first byte. The writer
            // is not disposed, so the stream stays open.
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
