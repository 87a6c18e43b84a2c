// Stands in for the `HTTP` response types (a Unity HTTP client library) that src/Amazon/** reads: Response and HTTPResponseException.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace HTTP
{
    public class Response
    {
        public HttpStatusCode Status { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public byte[] Data { get; set; } = new byte[0];
        public string Text { get { return Encoding.UTF8.GetString(Data); } }
    }

    public class HTTPResponseException : Exception
    {
        public Response response;

        public HTTPResponseException(string message, Response response) : base(message)
        {
            this.response = response;
        }
    }
}
