// Replacement for the BestHTTP client over .NET's HttpClient: Send does the request and calls the
// callback once, with the state Finished and the response, or Error and no response.
using System;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPRequestStates { Initial, Processing, Finished, Error, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Uri uri;
        readonly bool keepAlive, disableCache;
        readonly OnRequestFinishedDelegate callback;
        public HTTPRequestStates State { get; private set; }
        public int MaxRedirects = 10;
        public bool UseAlternateSSL;

        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            keepAlive = isKeepAlive;
            this.disableCache = disableCache;
            this.callback = callback;
        }

        /// <summary>Waits for the answer, so the callback runs on the caller's (the game's) thread.</summary>
        public void Send()
        {
            HTTPResponse response = null;
            State = HTTPRequestStates.Processing;
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, uri);
                message.Headers.ConnectionClose = !keepAlive;
                message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = disableCache };
                using (HttpResponseMessage answer = client.Send(message))
                    response = new HTTPResponse((int)answer.StatusCode, answer.Content.ReadAsByteArrayAsync().Result);
                State = HTTPRequestStates.Finished;
            }
            catch (Exception e)
            {
                Debug.Log("HTTP " + uri + ": " + e.Message);
                State = e is System.Threading.Tasks.TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            }
            callback(this, response);
        }
    }

    public class HTTPResponse
    {
        public readonly int StatusCode;
        public readonly byte[] Data;
        public HTTPResponse(int statusCode, byte[] data) { StatusCode = statusCode; Data = data; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Encoding.UTF8.GetString(Data);

        /// <summary>A texture of the PNG's size, read from its header.</summary>
        public Texture2D DataAsTexture2D =>
            new Texture2D(ReadInt(16), ReadInt(20));

        int ReadInt(int at) => Data[at] << 24 | Data[at + 1] << 16 | Data[at + 2] << 8 | Data[at + 3];
    }
}
