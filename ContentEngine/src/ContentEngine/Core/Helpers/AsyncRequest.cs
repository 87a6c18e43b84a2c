using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ContentEngine.Core.Helpers
{
    public class RequestState
    {
        private const int BufferSize = 1024;
        public long BytesReceived;
        public Stream RequestData;
        public byte[] BufferRead;
        public WebRequest Request;
        public Stream ResponseStream;
        public AsyncRequest.ResultCallback Callback;

        public RequestState(Stream s)
        {
            BufferRead = new byte[BufferSize];
            RequestData = s;
            Request = null;
            ResponseStream = null;
            BytesReceived = 0;
        }
    }

    public class AsyncRequest
    {
        const int BUFFER_SIZE = 1024;

        public delegate void ResultCallback(Stream s, long bytesReceived, string message);
        public static void Get(string url, Stream streamToWriteTo, ResultCallback callback)
        {
            Uri target = new Uri(url);
            WebRequest request = WebRequest.Create(target);
            // Create the state object.
            RequestState rs = new RequestState(streamToWriteTo);
            // Put the request into the state object so it can be passed around.
            rs.Request = request;
            rs.Callback = callback;
            // Issue the async request.
            ServicePointManager.ServerCertificateValidationCallback =
    new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
            IAsyncResult r = request.BeginGetResponse(
               new AsyncCallback(RespCallback), rs);
        }

        public static bool MyRemoteCertificateValidationCallback(System.Object sender,
X509Certificate certificate, X509Chain chain,
SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
            {
                return false;
            }
            // If there are errors in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreEndRevocationUnknown | X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }
            return isOk;
        }

        private static void RespCallback(IAsyncResult ar)
        {
            // Get the RequestState object from the async result.
            RequestState rs = (RequestState)ar.AsyncState;
            // Get the WebRequest from RequestState.
            WebRequest req = rs.Request;
            // Call EndGetResponse, which produces the WebResponse object
            //  that came from the request issued above.
            try
            {
                WebResponse resp = req.EndGetResponse(ar);

                //  Start reading data from the response stream.
                Stream ResponseStream = resp.GetResponseStream();
                // Store the response stream in RequestState to read 
                // the stream asynchronously.
                rs.ResponseStream = ResponseStream;
                //  Pass rs.BufferRead to BeginRead. Read data into rs.BufferRead
                IAsyncResult iarRead = ResponseStream.BeginRead(rs.BufferRead, 0,
                   BUFFER_SIZE, new AsyncCallback(ReadCallBack), rs);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                rs.Callback(rs.RequestData, 0, ex.Message);
            }
        }
        private static void ReadCallBack(IAsyncResult asyncResult)
        {
            RequestState rs = (RequestState)asyncResult.AsyncState;
            bool finished = false;
            try
            {
                Stream responseStream = rs.ResponseStream;
                //  Read rs.BufferRead to verify that it contains data. 
                int read = responseStream.EndRead(asyncResult);
                if (read > 0)
                {
                    rs.RequestData.Write(rs.BufferRead, 0, read);
                    rs.BytesReceived += read;
                    IAsyncResult ar = responseStream.BeginRead(rs.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), rs);
                }
                else
                {
                    //  Close down the response stream.                    
                    finished = true;
                    rs.Callback(rs.RequestData, rs.BytesReceived, string.Empty);

                    responseStream.Close();
                }
                return;
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message, Core.Log.Level.VERBOSE);
                rs.ResponseStream.Close();
                // A failed read or write ends the request with what was received so far.
                if (!finished)
                {
                    rs.Callback(rs.RequestData, rs.BytesReceived, ex.Message);
                }
            }
        }
    }
}
