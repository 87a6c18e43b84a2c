// Stand-in for UnityEngine.WWW: a plain path or a file:// URL is read from disk at once; an http(s) URL is fetched
// with HttpClient in the background (isDone turns true when the answer is in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        internal static int s_InFlight;
        static readonly HttpClient s_Http = new HttpClient();

        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public WWW(string url)
        {
            m_Url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Interlocked.Increment(ref s_InFlight);
                Task.Run(Fetch);
                return;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception) { m_Error = "Couldn't open file " + path; }
            m_Done = true;
        }

        async Task Fetch()
        {
            try
            {
                using (var response = await s_Http.GetAsync(m_Url))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    m_Headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) m_Headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) m_Headers[h.Key] = string.Join(", ", h.Value);
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { m_Error = e.Message; }
            finally
            {
                m_Done = true;
                Interlocked.Decrement(ref s_InFlight);
            }
        }

        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }
        public override bool keepWaiting { get { return !m_Done; } }
    }
}
