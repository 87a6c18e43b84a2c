/*
 * Adapts a fully received HTTP.Response to the SDK's response interfaces. The constructor copies
 * headers into a dictionary with lowercase keys, lookups lowercase the requested name, and the
 * body is served from the in-memory byte array. The header-name array and the case-insensitive set
 * used for presence checks are built together on first use and are not rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Amazon.Runtime.Internal.Transform
{
    internal class UnityHttpResponseData : IWebResponseData, IHttpResponseBody
    {
        HTTP.Response m_response;

        string[] m_headerNames;

        HashSet<string> m_headerNamesSet;

        Dictionary<String, String> m_responseHeaders;

        public UnityHttpResponseData(HTTP.Response response)
        {
            m_responseHeaders = new Dictionary<string, string>();
            if (response == null)
            {
                throw new Exception("Can not create a UnityHttpResponseData from NULL data!");
            }
            m_response = response;
            m_responseHeaders.Clear();
            // Null header values become empty strings. Add throws if two names differ only in
            // case, since both map to one lowercase key.
            foreach (var pair in m_response.Headers)
            {
                String value = String.Empty;
                if (pair.Value != null)
                {
                    value = pair.Value;
                }

                m_responseHeaders.Add(pair.Key.ToLower(), value);
            }
        }

        // The rest of the package's interface: the whole body is held, so the data is its own body.
        long IWebResponseData.ContentLength { get { return m_response.Data.Length; } }
        /// <summary>
        /// Success means a status code from 200 to 299 inclusive, so 204 passes and 304 does not.
        /// </summary>
        bool IWebResponseData.IsSuccessStatusCode { get { return (int)StatusCode >= 200 && (int)StatusCode < 300; } }
        IHttpResponseBody IWebResponseData.ResponseBody { get { return this; } }
        System.Threading.Tasks.Task<Stream> IHttpResponseBody.OpenResponseAsync() { return System.Threading.Tasks.Task.FromResult(OpenResponse()); }
        void IDisposable.Dispose() { }

        public string ContentType
        {
            get
            {
                const string contentTypeHeader = "Content-Type";
                const string defaultContentType = "application/x-amz-json-1.0";
                // Falls back to the AWS JSON 1.0 type when the response has no Content-Type
                // header; the presence check finds the header regardless of case.
                if (!this.IsHeaderPresent(contentTypeHeader))
                {
                    return defaultContentType;
                }

                return this.GetHeaderValue(contentTypeHeader);
            }
        }

        public System.Net.HttpStatusCode StatusCode
        {
            get { return m_response.Status; }
        }

        public string[] GetHeaderNames()
        {
            if (m_headerNames == null)
            {
                SetHeaderNames();
            }

            return m_headerNames;
        }

        public string GetHeaderValue(string name)
        {
            // Missing names yield an empty string rather than null, so an absent header looks the
            // same as one sent with an empty or null value.
            if (m_responseHeaders == null || !m_responseHeaders.ContainsKey(name.ToLower()))
            {
                return String.Empty;
            }

            return m_responseHeaders[name.ToLower()];
        }

        private void SetHeaderNames()
        {
            m_headerNames = new string[this.m_responseHeaders.Count];
            int index = 0;
            foreach (var values in this.m_responseHeaders)
            {
                m_headerNames[index] = values.Key;
                index++;
            }

            // The set compares ordinally and ignores case, so IsHeaderPresent("Content-Type")
            // matches the stored "content-type" key.
            m_headerNamesSet = new HashSet<string>(m_headerNames, StringComparer.OrdinalIgnoreCase);
        }

        public bool IsHeaderPresent(string headerName)
        {
            if (m_headerNamesSet == null)
                SetHeaderNames();
            return m_headerNamesSet.Contains(headerName);
        }

        public System.IO.Stream OpenResponse()
        {
            // Each call returns a new MemoryStream over the same array, so every reader starts
            // independently at position 0.
            return CreateStreamFromByteArray(m_response.Data);
        }

        System.IO.Stream CreateStreamFromByteArray(Byte[] data)
        {
            return new MemoryStream(data);
        }
    }
}
