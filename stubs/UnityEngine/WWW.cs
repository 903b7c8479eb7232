// Stand-in for UnityEngine.WWW: an HTTP GET made with System.Net.Http.HttpClient, started by the
// constructor and finished in the background. http_proxy is read at each request (HttpClient's
// default proxy caches the environment once); the request gives up after about 10 seconds.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly string _url;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		string _text = "";
		string _error;

		public WWW(string url)
		{
			_url = url;
			Task.Run(Fetch);
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _done; } }
		public string text { get { return _done ? _text : ""; } }
		// null on success; "HTTP <code>" or the exception's message otherwise
		public string error { get { return _done ? _error : null; } }

		async Task Fetch()
		{
			string text = "", error = null;
			try {
				HttpClientHandler handler = new HttpClientHandler();
				string proxy = Environment.GetEnvironmentVariable("http_proxy");
				if (string.IsNullOrEmpty(proxy)) proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
				if (!string.IsNullOrEmpty(proxy)) {
					if (!proxy.Contains("://")) proxy = "http://" + proxy;
					handler.Proxy = new WebProxy(proxy);
					handler.UseProxy = true;
				} else {
					handler.UseProxy = false;
				}
				using (HttpClient client = new HttpClient(handler, true)) {
					client.Timeout = TimeSpan.FromSeconds(10);
					using (HttpResponseMessage resp = await client.GetAsync(_url, _cancel.Token)) {
						text = await resp.Content.ReadAsStringAsync();
						if (!resp.IsSuccessStatusCode) error = "HTTP " + (int)resp.StatusCode;
					}
				}
			} catch (Exception e) {
				error = e.Message;
			}
			_text = text;
			_error = error;
			_done = true;
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		// Aborts a running request (it then ends with an error).
		public void Dispose()
		{
			_cancel.Cancel();
		}
	}
}
