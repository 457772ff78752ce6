// Working replacement for BestHTTP: a GET with HttpClient off the main thread; the callback runs on the main thread in a later frame.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// This stub has six states. BestHTTP also has Initial and Queued, and a request that has not
    /// been sent reads Initial there. Here State defaults to Processing, the first value.
    /// </summary>
    public enum HTTPRequestStates
    {
        Processing,
        Finished,
        Error,
        /// <summary>
        /// Aborted is never set, because this stub has no Abort, unlike BestHTTP's request.
        /// </summary>
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly object gate = new object();
        static HttpClient client;
        static IWebProxy clientProxy;
        // Bumped when the host enters play mode: answers to requests of an earlier session are dropped.
        static int session;

        static HTTPRequest()
        {
            Host.Resetting += () => Interlocked.Increment(ref session);
        }

        // No proxy of our own: the handler takes HttpClient.DefaultProxy; a new one is picked up by a new client.
        static HttpClient Client
        {
            get
            {
                lock (gate)
                {
                    if (client == null || clientProxy != HttpClient.DefaultProxy)
                    {
                        clientProxy = HttpClient.DefaultProxy;
                        var handler = new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) };
                        client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
                    }
                    return client;
                }
            }
        }

        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            CurrentUri = uri;
            this.callback = callback;
        }

        public Uri CurrentUri { get; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            int started = session;
            Task.Run(async () =>
            {
                var state = HTTPRequestStates.Finished;
                HTTPResponse response = null;
                Exception error = null;
                using (var limit = new CancellationTokenSource(TimeSpan.FromSeconds(60)))
                {
                    try
                    {
                        using (var answer = await Client.GetAsync(CurrentUri, limit.Token))
                        {
                            var data = await answer.Content.ReadAsByteArrayAsync(limit.Token);
                            response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
                        }
                    }
                    catch (OperationCanceledException e) when (limit.IsCancellationRequested)
                    {
                        state = HTTPRequestStates.TimedOut;
                        error = e;
                    }
                    catch (OperationCanceledException e) when (e.InnerException is TimeoutException)
                    {
                        state = HTTPRequestStates.ConnectionTimedOut;
                        error = e;
                    }
                    catch (Exception e)
                    {
                        state = HTTPRequestStates.Error;
                        error = e;
                    }
                }
                Host.Post(() =>
                {
                    if (started != session)
                    {
                        return;
                    }
                    State = state;
                    Exception = error;
                    callback?.Invoke(this, response);
                });
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        /// <summary>
        /// A 304 reply counts as a failure here, whereas BestHTTP's IsSuccess also holds for 304.
        /// </summary>
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        // A new texture from the bytes on each read; null when they are no image.
        public Texture2D DataAsTexture2D
        {
            get
            {
                var texture = new Texture2D(0, 0);
                return Data != null && texture.Decode(Data) ? texture : null;
            }
        }
    }
}
