// Stand-in for the BestHTTP plug-in: only the members the game's code calls. The request is real,
// sent with HttpClient; the callback comes on the frame loop, with a null response when the
// connection fails.
using System;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient();
        public readonly Uri Uri;
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            this.callback = callback;
        }

        public HTTPRequest Send()
        {
            client.GetAsync(Uri).ContinueWith(t =>
            {
                HTTPResponse response = null;
                if (t.IsCompletedSuccessfully)
                {
                    response = new HTTPResponse
                    {
                        StatusCode = (int)t.Result.StatusCode,
                        IsSuccess = t.Result.IsSuccessStatusCode,
                        Message = t.Result.ReasonPhrase,
                        DataAsText = t.Result.Content.ReadAsStringAsync().Result
                    };
                }
                Engine.Post(() => callback(this, response));
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        public int StatusCode;
        public bool IsSuccess;
        public string Message;
        public string DataAsText;
    }
}
