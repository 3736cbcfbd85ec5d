// Stands in for the two servers that AndroidInteraction downloads from: the channel config
// (AndroidInteraction.url) and the recommended-games list with its icons (urlx in Dalbetra_push).
// A minimal HTTP/1.1 server on 127.0.0.1 that serves the files in ReplacementServer/data;
// WebHosts points the two hard-coded hosts at it, so nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UnityEngine.StandIn
{
	public sealed class ReplacementServer
	{
		static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "ReplacementServer", "data");
		static readonly List<ReplacementServer> running = new List<ReplacementServer>();

		TcpListener listener;

		public int Port { get; private set; }

		// How many games the list holds: the data file's games, repeated as needed. Null: the file as it is.
		public int? GameCount;

		// Starts a server and maps the host of each url to it.
		public static ReplacementServer StartAndMap(params string[] urls)
		{
			var server = new ReplacementServer();
			server.Start();
			foreach (string url in urls)
				WebHosts.Map(new Uri(url).Host, "127.0.0.1:" + server.Port);
			return server;
		}

		public static void StopAll()
		{
			foreach (ReplacementServer server in running.ToArray())
				server.Stop();
		}

		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			TcpListener l = listener;
			new Thread(() => Accept(l)) { IsBackground = true }.Start();
			running.Add(this);
		}

		public void Stop()
		{
			listener.Stop();
			running.Remove(this);
		}

		void Accept(TcpListener l)
		{
			while (true)
			{
				TcpClient client;
				try { client = l.AcceptTcpClient(); }
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try { Serve(client); }
					catch (IOException) { } // the client hung up
				});
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				NetworkStream stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.ASCII);
				string[] request = (reader.ReadLine() ?? "").Split(' ');
				string host = "";
				for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
					if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
						host = line.Substring(5).Trim();
				string path = request.Length > 1 ? request[1].Split('?')[0] : "/";

				string type = "application/json; charset=utf-8";
				byte[] body;
				if (path.EndsWith(".png"))
				{
					type = "image/png";
					body = File.ReadAllBytes(Path.Combine(DataDir, "icon.png"));
				}
				else if (path.EndsWith(".json"))
					body = File.ReadAllBytes(Path.Combine(DataDir, "channels.json"));
				else if (path.StartsWith("/games/"))
				{
					type = "text/plain; charset=utf-8";
					body = Encoding.UTF8.GetBytes("Game page " + path.Substring(7) + "\n");
				}
				else
					body = Encoding.UTF8.GetBytes(GameList(host));

				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(body, 0, body.Length);
			}
		}

		// The games as an array of arrays: sku, icon host/path, channel, link, name; "{host}" becomes the asked host.
		string GameList(string host)
		{
			string[][] file = JsonSerializer.Deserialize<string[][]>(File.ReadAllText(Path.Combine(DataDir, "games.json")));
			var games = new string[GameCount ?? file.Length][];
			for (int i = 0; i < games.Length; i++)
				games[i] = Array.ConvertAll(file[i % file.Length], s => s.Replace("{host}", host));
			return JsonSerializer.Serialize(games);
		}
	}
}
