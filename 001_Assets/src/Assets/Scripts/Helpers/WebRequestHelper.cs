/*
 * Performs one blocking HTTP request at a time and returns the whole response body as bytes, or
 * null after any failure. GetData builds the request and, when there is a body, sends it as a
 * POST. It then copies the response into memory in 16 KB reads, raising OnStart once and
 * OnProgress after each read. GetStringUtf8 wraps GetData for JSON bodies and UTF-8 text. The
 * request in flight sits in _request only while GetData runs, which is what Abort acts on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Blocking HTTP calls, meant for a ThreadedMethod: a body makes the call a POST. Failures
    /// give null. OnStart receives the announced length, OnProgress the bytes read so far.
    /// </summary>
    public class WebRequestHelper
    {
        /// <summary>
        /// Milliseconds, used both for getting the response and for each read or write on the
        /// streams.
        /// </summary>
        private const int DefaultTimeout = 30000;

        /// <summary>
        /// Volatile because Abort reads it, possibly from another thread than the one blocked in
        /// GetData.
        /// </summary>
        private volatile HttpWebRequest _request;

        public event Action<long> OnStart;
        public event Action<long> OnProgress;

        public byte[] GetData(string url, string userAgent = null, byte[] body = null, int timeout = DefaultTimeout, string contentType = null, Dictionary<HttpRequestHeader, string> headers = null)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                _request = request;
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.UserAgent = userAgent;
                }
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        if (header.Key == HttpRequestHeader.Accept)
                            request.Accept = header.Value;
                        else if (header.Key == HttpRequestHeader.ContentType)
                            request.ContentType = header.Value;
                        else
                            request.Headers[header.Key] = header.Value;
                    }
                }

                if (body != null)
                {
                    request.Method = "POST";
                    // Order of choice: the contentType argument, then a Content-Type given in
                    // headers, then application/octet-stream. For example, a ContentType header of
                    // text/plain with contentType null gives text/plain.
                    request.ContentType = contentType ?? request.ContentType ?? "application/octet-stream";
                    request.ContentLength = body.Length;
                    // Writing the body and closing the stream happens before GetResponse, so the
                    // whole body is sent before the answer is awaited.
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var result = new MemoryStream())
                {
                    if (OnStart != null)
                    {
                        // Gets the length the server announced, which HttpWebResponse reports as
                        // -1 when none was sent.
                        OnStart(response.ContentLength);
                    }
                    var buffer = new byte[16384];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        result.Write(buffer, 0, read);
                        if (OnProgress != null)
                        {
                            // Passes the running total, not the chunk size: a 40,000-byte body
                            // read in full 16,384-byte chunks reports 16384, 32768, then 40000.
                            OnProgress(result.Length);
                        }
                    }
                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here, including the WebException that Abort causes, so
                // callers only ever see null.
                UnityEngine.Debug.LogWarning(url + " : " + ex.Message);
                return null;
            }
            finally
            {
                // Cleared whether the call succeeded or failed, so a later Abort finds nothing to
                // cut.
                _request = null;
            }
        }

        public string GetStringUtf8(string url, string userAgent = null, byte[] body = null, int timeout = DefaultTimeout)
        {
            // A body is always sent as UTF-8 JSON; without one the call is a GET and no content
            // type is set.
            var data = GetData(url, userAgent, body, timeout, body != null ? "application/json; charset=utf-8" : null);
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Cuts the call in progress; GetData then returns null.
        /// </summary>
        public void Abort()
        {
            // Copied to a local so the null check and the Abort call see the same request, even if
            // GetData clears the field in between.
            var request = _request;
            if (request != null)
            {
                request.Abort();
            }
        }
    }
}
