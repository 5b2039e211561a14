// Stand-in for the game's file server and the log-and-crash collector: a small HTTP server on
// 127.0.0.1 that serves the asset patch (the patch list and the bundles, zipped from the folders of
// web/patch/) and the other files under web/, and keeps each report posted to /logncrash/v1/log.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public sealed class WebServer : IDisposable
	{
		private readonly TcpListener listener;
		private readonly string root;
		/// <summary>The bundles by their address below /patch/, each the zip of its folder.</summary>
		private readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		private readonly string patchList;
		/// <summary>The reports posted to the collector, in order (their JSON bodies).</summary>
		public readonly List<string> Reports = new List<string>();
		public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

		/// <summary>Serves root (web/: patch/bundles.txt lists "NAME VERSION" a line, the bundle NAME
		/// being the files of patch/NAME/); port 0 takes a free one.</summary>
		public WebServer(string root, int port)
		{
			this.root = root;
			StringBuilder list = new StringBuilder();
			string index = Path.Combine(root, "patch", "bundles.txt");
			foreach (string line in File.Exists(index) ? File.ReadAllLines(index) : new string[0]) {
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length < 2 || w[0].StartsWith("#"))
					continue;
				string dir = Path.Combine(root, "patch", w[0]);
				string[] files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
				MemoryStream zip = new MemoryStream();
				using (ZipArchive a = new ZipArchive(zip, ZipArchiveMode.Create, true)) {
					foreach (string f in files)
						a.CreateEntryFromFile(f, Path.GetFileName(f));
				}
				bundles[w[0] + ".zip"] = zip.ToArray();
				// The patch list: name, version, size, then the assets the bundle holds
				list.Append(w[0]).Append(' ').Append(w[1]).Append(' ').Append(zip.Length);
				foreach (string f in files)
					list.Append(' ').Append(Path.GetFileNameWithoutExtension(f));
				list.Append('\n');
			}
			patchList = list.ToString();
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "web" }.Start();
		}

		private void Accept()
		{
			try {
				while (true) {
					TcpClient c = listener.AcceptTcpClient();
					new Thread(() => Serve(c)) { IsBackground = true, Name = "web-conn" }.Start();
				}
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
		}

		/// <summary>One request a connection: GET a file, or POST a report.</summary>
		private void Serve(TcpClient c)
		{
			using (c)
			using (NetworkStream s = c.GetStream()) {
				try {
					string head = ReadHead(s);
					string[] request = head.Split('\n')[0].Trim().Split(' ');
					int length = 0;
					foreach (string h in head.Split('\n')) {
						if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
							length = int.Parse(h.Substring(15).Trim());
					}
					byte[] body = new byte[length];
					for (int got = 0, n; got < length && (n = s.Read(body, got, length - got)) > 0; got += n) {
					}
					string path = Uri.UnescapeDataString(request[1].Split('?')[0]).TrimStart('/');
					if (request[0] == "POST" && path == "logncrash/v1/log") {
						string report = Encoding.UTF8.GetString(body);
						lock (Reports)
							Reports.Add(report);
						Console.WriteLine("logncrash: " + report);
						Answer(s, 200, Encoding.UTF8.GetBytes("{\"isSuccessful\":true}"));
					} else if (request[0] == "GET") {
						Answer(s, Get(path));
					}
					else
						Answer(s, 405, new byte[0]);
				} catch (IOException) {
				}
			}
		}

		private byte[] Get(string path)
		{
			byte[] zip;
			if (path == "patch/patchlist.txt")
				return Encoding.UTF8.GetBytes(patchList);
			if (path.StartsWith("patch/") && bundles.TryGetValue(path.Substring(6), out zip))
				return zip;
			string file = Path.GetFullPath(Path.Combine(root, path));
			return file.StartsWith(Path.GetFullPath(root)) && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		private static string ReadHead(Stream s)
		{
			StringBuilder head = new StringBuilder();
			int b;
			while ((b = s.ReadByte()) >= 0) {
				head.Append((char)b);
				if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
					break;
			}
			return head.ToString();
		}

		private static void Answer(Stream s, byte[] data)
		{
			Answer(s, data == null ? 404 : 200, data ?? new byte[0]);
		}

		private static void Answer(Stream s, int status, byte[] data)
		{
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Error") + "\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
			s.Write(head, 0, head.Length);
			s.Write(data, 0, data.Length);
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
