// Replacement for the BestHTTP library (namespace BestHTTP), which NuGet does not serve: only the members
// that BXHttpUtils calls. Send sends the request through HttpClient, which honours the http_proxy setting,
// and calls back at once with the response, or with null when no answer comes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private Uri _uri;

        private HTTPMethods _method;

        private OnRequestFinishedDelegate _callback;

        private Dictionary<string, string> _headers = new Dictionary<string, string>();

        private byte[] _rawData;

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            _uri = uri;
            _method = method;
            _callback = callback;
        }

        public byte[] RawData
        {
            get
            {
                return _rawData;
            }
            set
            {
                _rawData = value;
            }
        }

        public void AddHeader(string name, string value)
        {
            _headers[name] = value;
        }

        /// <summary>
        /// Unlike BestHTTP, whose Send queues the request and calls back later, this Send sends the
        /// request and calls back before it returns, on the caller's thread.
        /// </summary>
        public HTTPRequest Send()
        {
            HTTPResponse response = null;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    HttpRequestMessage message = new HttpRequestMessage(_method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, _uri);
                    if (_rawData != null)
                    {
                        message.Content = new ByteArrayContent(_rawData);
                    }
                    foreach (KeyValuePair<string, string> header in _headers)
                    {
                        if (message.Content == null || !message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        {
                            message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    HttpResponseMessage answer = client.Send(message);
                    response = new HTTPResponse(new StreamReader(answer.Content.ReadAsStream()).ReadToEnd());
                }
            }
            catch (Exception e)
            {
                // A failure only gives a null response here, whereas BestHTTP also records it in
                // the request's state and exception.
                Console.Error.WriteLine("HTTP request failed: " + e.Message);
            }
            _callback(this, response);
            return this;
        }
    }

    public class HTTPResponse
    {
        private string _dataAsText;

        public HTTPResponse(string dataAsText)
        {
            _dataAsText = dataAsText;
        }

        public string DataAsText
        {
            get
            {
                return _dataAsText;
            }
        }
    }
}
