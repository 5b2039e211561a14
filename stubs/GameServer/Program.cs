// Stand-in for the game's server: listens on 127.0.0.1, does the key exchange and stream cipher of
// src/STcpConn.cs from the server side, reads and writes PBConn frames with the game's own message
// classes, and answers each request from a small state seeded from seed.txt (see World.cs, Handlers.cs).
// WebServer.cs is the file server of the asset patch and the log-and-crash collector.
//   dotnet run --project stubs/GameServer -- --port 11011 [--seed path/to/seed.txt] [--web 11080] [--webroot DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Google.ProtocolBuffers;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = ServerInfo.port;
			int webPort = 11080;
			string seed = Path.Combine(AppContext.BaseDirectory, "seed.txt");
			string webRoot = Path.Combine(AppContext.BaseDirectory, "web");
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--seed") seed = args[i + 1];
				else if (args[i] == "--web") webPort = int.Parse(args[i + 1]);
				else if (args[i] == "--webroot") webRoot = args[i + 1];
				else { Console.Error.WriteLine("usage: GameServer [--port N] [--seed FILE] [--web N] [--webroot DIR]"); return 2; }
			}
			using (Server server = new Server(World.Load(seed), port))
			using (WebServer web = new WebServer(webRoot, webPort)) {
				Console.WriteLine("stand-in game server on 127.0.0.1:" + server.Port + ", files and log collector on http://127.0.0.1:" + web.Port + "/");
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}

	/// <summary>Accepts the game's connections on the loopback address, one thread a connection.</summary>
	public sealed class Server : IDisposable
	{
		private readonly TcpListener listener;
		private readonly List<TcpClient> clients = new List<TcpClient>();
		public readonly World World;
		public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

		/// <summary>Port 0 takes a free one (see Port).</summary>
		public Server(World world, int port)
		{
			World = world;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "accept" }.Start();
		}

		private void Accept()
		{
			try {
				while (true) {
					TcpClient c = listener.AcceptTcpClient();
					lock (clients) clients.Add(c);
					new Thread(() => new Connection(World, c).Run()) { IsBackground = true, Name = "conn" }.Start();
				}
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
		}

		public void Dispose()
		{
			listener.Stop();
			lock (clients) foreach (TcpClient c in clients) c.Close();
		}
	}

	/// <summary>
	/// The server's half of STcpConn.CipherData. The server sends its 128-byte key first; the client
	/// answers with its own 128 bytes before its first frame. Bytes are XORed only when the server
	/// key's checksum is odd. Each side's key stream takes the last cipher byte at each position.
	/// The client encodes with serverkey[0..64]^clientkey[0..64] and decodes with the second halves;
	/// before its key is merged it decodes with a zero key, which is what the server encodes the
	/// data patch with (the client sends nothing until the patch has ended).
	/// </summary>
	public sealed class Cipher
	{
		public readonly byte[] ServerKey = new byte[128];
		public readonly bool On;
		private byte[] encKey = new byte[64], decKey = new byte[64];
		private int idxEnc, idxDec;

		public Cipher()
		{
			RandomNumberGenerator.Fill(ServerKey);
			byte sum = 0;
			foreach (byte b in ServerKey) sum ^= b;
			On = (sum & 1) != 0;
		}

		public void Merge(byte[] clientKey)
		{
			for (int i = 0; i < 64; ++i) {
				decKey[i] = (byte)(ServerKey[i] ^ clientKey[i]);
				encKey[i] = (byte)(ServerKey[64 + i] ^ clientKey[64 + i]);
			}
			idxEnc = idxDec = 0;
		}

		public void Encode(byte[] data, int offset, int len)
		{
			if (!On) return;
			for (int i = 0; i < len; ++i) {
				data[offset + i] ^= encKey[idxEnc];
				encKey[idxEnc] = data[offset + i];
				idxEnc = (idxEnc + 1) % 64;
			}
		}

		public void Decode(byte[] data, int offset, int len)
		{
			if (!On) return;
			for (int i = 0; i < len; ++i) {
				byte k = decKey[idxDec];
				decKey[idxDec] = data[offset + i];
				data[offset + i] ^= k;
				idxDec = (idxDec + 1) % 64;
			}
		}
	}

	/// <summary>One game connection: key exchange, data patch, then frames in and answers out.</summary>
	public sealed class Connection
	{
		private readonly World world;
		private readonly TcpClient client;
		private readonly NetworkStream stream;
		private readonly Cipher cipher = new Cipher();
		/// <summary>Milliseconds between the key and the data patch.</summary>
		public static int PatchDelay = 300;
		public Account Account;
		/// <summary>The girl and the place (0: none) of the date in progress.</summary>
		public int DateGirl, DatePlace;
		/// <summary>The match found (its opponent, whose record his car replays, and its reward), kept until its race's result.</summary>
		public MsgBattleMatchResult Match;
		public Account Opponent;
		private Timer later;

		public Connection(World world, TcpClient client)
		{
			this.world = world;
			this.client = client;
			client.NoDelay = true;
			stream = client.GetStream();
		}

		public void Run()
		{
			try {
				stream.Write(cipher.ServerKey, 0, 128);
				// The game takes the key as "connected" and only then waits for the patch (Session
				// DataUpdating): the patch must come in a later read, some frames after the key.
				Thread.Sleep(PatchDelay);
				foreach (IMessageLite m in world.Patch())
					Send(m);

				byte[] clientKey = new byte[128];
				if (!ReadFull(clientKey, 128))
					return;
				cipher.Merge(clientKey);
				byte[] buff = new byte[64 * 1024];
				int have = 0;
				while (true) {
					if (have == buff.Length)
						Array.Resize(ref buff, buff.Length * 2);
					int n = stream.Read(buff, have, buff.Length - have);
					if (n <= 0)
						return;
					cipher.Decode(buff, have, n);
					have += n;
					int used = 0;
					while (true) {
						MsgStream ms = new MsgStream(buff, used, have - used);
						int tag = 0, size = 0;
						if (!ms.ReadInt32(ref tag) || !ms.ReadInt32(ref size) || size > ms.GetSize())
							break;
						Handle(tag, buff, ms.GetPos(), size);
						used = ms.GetPos() + size;
					}
					Buffer.BlockCopy(buff, used, buff, 0, have - used);
					have -= used;
				}
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			} catch (Exception e) {
				Console.Error.WriteLine(e);
			} finally {
				lock (world)
					Cancel();
				if (Account != null && Account.Online == this)
					Account.Online = null;
				client.Close();
			}
		}

		private bool ReadFull(byte[] b, int len)
		{
			for (int got = 0; got < len; ) {
				int n = stream.Read(b, got, len - got);
				if (n <= 0) return false;
				got += n;
			}
			return true;
		}

		private void Handle(int tag, byte[] buff, int offset, int size)
		{
			Type type = MsgDispatch.TypeOf(tag);
			if (type == null) {
				Console.Error.WriteLine("unknown tag " + tag);
				return;
			}
			// MsgHead has no field, so it takes no bytes and the body starts at offset.
			CodedInputStream input = CodedInputStream.CreateInstance(buff, offset, size);
			IMessageLite msg = ((IMessageLite)Activator.CreateInstance(type)).WeakToBuilder().WeakMergeFrom(input).WeakBuild();
			List<IMessageLite> answers;
			try {
				lock (world)
					answers = Handlers.Answer(world, this, msg);
			} catch (Exception e) {
				Console.Error.WriteLine(type.Name + ": " + e);
				answers = new List<IMessageLite> { Msg.New<MsgError>("ErrorCode", 1, "ErrorText", e.Message) };
			}
			foreach (IMessageLite a in answers)
				Send(a);
		}

		/// <summary>Whether messages wait to be sent by Later.</summary>
		public bool Waiting => later != null;

		/// <summary>
		/// Sends what answers gives (from the state then) after seconds, as the server does on its own (a
		/// match's race starts at its time), unless Cancel comes first; one such wait at a time. Called,
		/// and answers made, under the world's lock.
		/// </summary>
		public void Later(double seconds, Func<List<IMessageLite>> answers)
		{
			Cancel();
			Timer t = null;
			t = later = new Timer(_ => {
				List<IMessageLite> o;
				lock (world) {
					if (later != t)
						return;
					later = null;
					o = answers();
				}
				try {
					foreach (IMessageLite m in o)
						Send(m);
				} catch (IOException) {
				} catch (ObjectDisposedException) {
				}
			}, null, TimeSpan.FromSeconds(Math.Max(0, seconds)), Timeout.InfiniteTimeSpan);
		}

		public void Cancel()
		{
			if (later != null)
				later.Dispose();
			later = null;
		}

		/// <summary>A frame as PBConn.SendMsgOfTag writes it: tag, size, MsgHead (no bytes), body.</summary>
		public void Send(IMessageLite msg)
		{
			MemoryStream ms = new MemoryStream();
			CodedOutputStream o = CodedOutputStream.CreateInstance(ms);
			o.WriteInt32NoTag(MsgDispatch.TagOf(msg.GetType()));
			o.WriteInt32NoTag(msg.SerializedSize);
			msg.WriteTo(o);
			o.Flush();
			byte[] frame = ms.ToArray();
			lock (cipher) {
				cipher.Encode(frame, 0, frame.Length);
				stream.Write(frame, 0, frame.Length);
			}
		}
	}
}
