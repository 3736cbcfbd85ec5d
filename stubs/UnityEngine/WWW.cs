// Stand-in for UnityEngine.WWW and WWWForm, written for this project; only the members the game's scripts use.
// The request is made at once (synchronously): files from disk, http through UnityEngine.StandIn.WebHosts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly byte[] data = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					data = Fetch(url);
				else
				{
					string path = LocalPath(url);
					if (File.Exists(path)) data = File.ReadAllBytes(path);
					else error = "Couldn't open file " + path;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		static string LocalPath(string url)
		{
			const string assets = "!/assets/";
			// Android jar: urls into the package's assets folder are read from files under
			// Application.streamingAssetsPath instead of from the package.
			if (url.StartsWith("jar:", StringComparison.Ordinal))
			{
				int i = url.IndexOf(assets, StringComparison.Ordinal);
				return i < 0 ? url : Path.Combine(Application.streamingAssetsPath, url.Substring(i + assets.Length));
			}
			if (url.StartsWith("file://", StringComparison.Ordinal)) return Uri.UnescapeDataString(url.Substring(7));
			return url;
		}

		byte[] Fetch(string address)
		{
			var uri = new Uri(address);
			string target = WebHosts.Lookup(uri.Host);
			if (target == null)
			{
				error = "Cannot resolve destination host";
				return new byte[0];
			}
			// Sent as plain http to the mapped address, with the url's own host in the Host
			// header, so an https url is fetched unencrypted, unlike Unity.
			var req = new HttpRequestMessage(HttpMethod.Get, "http://" + target + uri.PathAndQuery);
			req.Headers.Host = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
			using var resp = http.Send(req);
			var body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			return body;
		}

		public string url { get; }
		public string error { get; private set; }
		public bool isDone => true;
		public float progress => 1f;
		public byte[] bytes => data;
		public string text => System.Text.Encoding.UTF8.GetString(data);
		public Texture2D texture => Png.Texture(data);

		public override bool keepWaiting => false;

		public void Dispose() { }
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public WWWForm() { }

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}
}

namespace UnityEngine.StandIn
{
	// Points host names used by the game at addresses on this machine; nothing else is fetched.
	// Also read from the environment: STANDIN_HOSTS="hostA=127.0.0.1:5123;hostB=127.0.0.1:5123".
	public static class WebHosts
	{
		static readonly Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public static void Map(string host, string hostAndPort) => map[host] = hostAndPort;

		internal static string Lookup(string host)
		{
			if (map.TryGetValue(host, out var t)) return t;
			var env = Environment.GetEnvironmentVariable("STANDIN_HOSTS");
			if (string.IsNullOrEmpty(env)) return null;
			foreach (var pair in env.Split(';'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && string.Equals(pair.Substring(0, eq).Trim(), host, StringComparison.OrdinalIgnoreCase))
					return pair.Substring(eq + 1).Trim();
			}
			return null;
		}
	}
}
