// Stand-in for UnityEngine.WWW and WWWForm (Unity 5 engine): real HTTP through
// System.Net.Http.HttpClient (which honours http_proxy), sent on a background task from the
// constructor; a coroutine that yields a WWW waits until isDone. A form with binary data is sent
// as multipart/form-data, one with fields only as a URL-encoded form.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A web request, started when made.</summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();

        private volatile bool done;
        private volatile bool sent;
        private string body = "";
        private string failure;

        /// <summary>Starts a GET of the URL.</summary>
        public WWW(string url)
        {
            Start(new HttpRequestMessage(HttpMethod.Get, url));
        }

        /// <summary>Starts a POST of the form to the URL.</summary>
        public WWW(string url, WWWForm form)
        {
            Start(new HttpRequestMessage(HttpMethod.Post, url) { Content = form.ToContent() });
        }

        /// <summary>Whether the request has finished, well or not.</summary>
        public bool isDone { get { return done; } }

        /// <summary>How much of the request has been sent: 0, then 1 once the server has answered or the request ended.</summary>
        public float uploadProgress { get { return sent || done ? 1f : 0f; } }

        /// <summary>How much of the response has come: 0, then 1 when done.</summary>
        public float progress { get { return done ? 1f : 0f; } }

        /// <summary>The response body as UTF-8 text; empty until done.</summary>
        public string text { get { return done ? body : ""; } }

        /// <summary>Null on success; the failure, or the status of a response outside 2xx (as "404 Not Found").</summary>
        public string error { get { return done ? failure : null; } }

        private void Start(HttpRequestMessage request)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (request)
                    using (var response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        sent = true;
                        var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        body = Encoding.UTF8.GetString(bytes);
                        if (!response.IsSuccessStatusCode)
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                finally
                {
                    done = true;
                }
            });
        }
    }

    /// <summary>Fields and files to post with a WWW.</summary>
    public class WWWForm
    {
        private class Part
        {
            public string name;
            public string value;
            public byte[] data;
            public string fileName;
            public string mimeType;
        }

        private readonly List<Part> parts = new List<Part>();

        /// <summary>Adds a text field.</summary>
        public void AddField(string fieldName, string value)
        {
            parts.Add(new Part { name = fieldName, value = value ?? "" });
        }

        /// <summary>Adds a file; the form is then sent as multipart/form-data.</summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            parts.Add(new Part { name = fieldName, data = contents, fileName = fileName, mimeType = mimeType });
        }

        /// <summary>The body to send: multipart when a file is in it, else URL-encoded fields.</summary>
        internal HttpContent ToContent()
        {
            if (!parts.Exists(p => p.data != null))
            {
                var fields = new List<KeyValuePair<string, string>>();
                foreach (var p in parts) fields.Add(new KeyValuePair<string, string>(p.name, p.value));
                return new FormUrlEncodedContent(fields);
            }
            var multipart = new MultipartFormDataContent();
            foreach (var p in parts)
            {
                HttpContent content;
                var disposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + p.name + "\"" };
                if (p.data != null)
                {
                    content = new ByteArrayContent(p.data);
                    if (!string.IsNullOrEmpty(p.mimeType)) content.Headers.ContentType = MediaTypeHeaderValue.Parse(p.mimeType);
                    disposition.FileName = "\"" + p.fileName + "\"";
                }
                else
                {
                    content = new StringContent(p.value, Encoding.UTF8);
                    content.Headers.ContentType = null;
                }
                content.Headers.ContentDisposition = disposition;
                multipart.Add(content);
            }
            return multipart;
        }
    }
}
