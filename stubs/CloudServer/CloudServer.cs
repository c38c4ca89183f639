// Stands in for the game's cloud server (not part of this project): a minimal HTTP server on 127.0.0.1 that reads
// the 16-byte HermodrHeader and the JSON message of each POST and answers the cloud library's user, storage and
// leaderboard requests from users, sessions, records and boards kept in memory (and in a file: CloudServer.State.cs).
//   var server = new CloudServer(); server.Start();          // listens on a free port of 127.0.0.1
//   configuration._ServerURL = "127.0.0.1:" + server.Port;   // the library's configuration points at it
//   server.AddBoard("pvp", "Weekly PvP");                     // boards are set up on the server, as on the real one
//   server.Stop();
// Routing: the header's destination field picks the service (1 storage, 2 leaderboards, 3 users, 4 the game's own
// messages), its message id
// the request. A reply is the message text followed by a NUL (the server's C strings), with status 200; a request
// no service knows gets 404 and one it cannot read 400.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class CloudServer
{
	private const ushort STORAGE_SERVICE = 1;
	private const ushort LEADERBOARD_SERVICE = 2;
	private const ushort USER_SERVICE = 3;
	private const ushort GAME_SERVICE = 4;

	private readonly object _Lock = new object();
	private TcpListener _Listener;

	public int Port { get; private set; }

	public void Start()
	{
		_Listener = new TcpListener(IPAddress.Loopback, 0);
		_Listener.Start();
		Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
		new Thread(Listen) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		_Listener.Stop();
	}

	private void Listen()
	{
		try
		{
			while (true)
			{
				TcpClient client = _Listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => Serve(client));
			}
		}
		catch (Exception)
		{
			// Stop closed the listener.
		}
	}

	/// <summary>
	/// One request a connection: the request line and headers up to the blank line, then Content-Length bytes.
	/// </summary>
	private void Serve(TcpClient client)
	{
		try
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				int length = 0;
				string line;
				while ((line = ReadLine(stream)).Length > 0)
					if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
						length = int.Parse(line.Substring(15).Trim());
				byte[] body = new byte[length];
				for (int read = 0, n; read < length && (n = stream.Read(body, read, length - read)) > 0; read += n) { }

				string status = "200 OK";
				string reply;
				try
				{
					reply = Handle(body);
					if (reply == null)
						status = "404 Not Found";
				}
				catch (Exception)
				{
					reply = null;
					status = "400 Bad Request";
				}
				lock (_Lock)
					WriteState();
				byte[] content = reply == null ? new byte[0] : Encoding.UTF8.GetBytes(reply + "\0");
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n"));
				stream.Write(content);
			}
		}
		catch (IOException)
		{
			// The client went away.
		}
	}

	private static string ReadLine(Stream stream)
	{
		StringBuilder line = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n')
			if (b != '\r')
				line.Append((char)b);
		return line.ToString();
	}

	/// <summary>
	/// Header fields (big-endian): dest at 2, appID at 6, msgID at 8, userID at 12. The message is the rest of the
	/// body (HTTP gives its length; the header's 16-bit msgLen would cut a long one).
	/// </summary>
	private string Handle(byte[] body)
	{
		if (body.Length < 16)
			return null;
		ushort dest = (ushort)(body[2] << 8 | body[3]);
		ushort app = (ushort)(body[6] << 8 | body[7]);
		ushort msgID = (ushort)(body[8] << 8 | body[9]);
		uint userID = (uint)(body[12] << 24 | body[13] << 16 | body[14] << 8 | body[15]);
		JObject message = body.Length == 16 ? new JObject() : ParseMessage(Encoding.UTF8.GetString(body, 16, body.Length - 16));

		lock (_Lock)
		{
			switch (dest)
			{
				case USER_SERVICE: return HandleUser(msgID, userID, message);
				case STORAGE_SERVICE: return HandleStorage(msgID, app, message);
				case LEADERBOARD_SERVICE: return HandleLeaderboard(msgID, message);
				case GAME_SERVICE: return msgID == 8 || msgID == 9 ? HandleMultiplayer(msgID, message) : HandleGame(msgID, message);
			}
		}
		return null;
	}

	private static JObject ParseMessage(string json)
	{
		using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			return JObject.Load(reader);
	}

	private static string ToText(JObject reply)
	{
		return reply.ToString(Formatting.None);
	}
}
