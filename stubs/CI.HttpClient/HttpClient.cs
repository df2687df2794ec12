// Stand-in for CI.HttpClient: a working replacement handing requests on to System.Net.Http. A request runs in
// the background; its callback is queued and delivered from the engine's frame loop by a hidden runner
// (HttpCallbackRunner), since the game's callbacks change the single-threaded game state.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace CI.HttpClient
{
    public class HttpClient
    {
        static readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();

        public void Get(Uri uri, Action<HttpResponseMessage> responseCallback) => Send(() => _client.GetAsync(uri), responseCallback);

        /// <summary>Posts content as UTF-8 text.</summary>
        public void Post(Uri uri, string content, Action<HttpResponseMessage> responseCallback) =>
            Send(() => _client.PostAsync(uri, new System.Net.Http.StringContent(content)), responseCallback);

        static void Send(Func<Task<System.Net.Http.HttpResponseMessage>> request, Action<HttpResponseMessage> callback)
        {
            var runner = HttpCallbackRunner.Current;
            Task.Run(async () =>
            {
                HttpResponseMessage response;
                try
                {
                    using (var r = await request())
                        response = new HttpResponseMessage(r.IsSuccessStatusCode, await r.Content.ReadAsStringAsync());
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("HttpClient: request failed: {0}", e.Message);
                    response = new HttpResponseMessage(false, string.Empty);
                }
                if (callback != null) runner.Enqueue(() => callback(response));
            });
        }
    }

    public class HttpResponseMessage
    {
        readonly string _body;

        internal HttpResponseMessage(bool isSuccessStatusCode, string body)
        {
            IsSuccessStatusCode = isSuccessStatusCode;
            _body = body;
        }

        public bool IsSuccessStatusCode { get; }

        public string ReadAsString() => _body;
    }
}
