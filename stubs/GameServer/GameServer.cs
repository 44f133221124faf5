// Stand-in for the game's PHP server (HttpSocket's /app_ld2 and /app_ld2_real endpoints), on 127.0.0.1 only; state kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
	class User
	{
		public string m_Key;
		public int m_Exp;
		public int m_Level = 1;
		public string m_SnsKey = string.Empty;
		public Dictionary<string, int> m_BestScores = new Dictionary<string, int>();
		public int m_Episode;
		public string m_Stage = string.Empty;
		public int[] m_Items = new int[20];
		public long m_AttentionTime;
	}

	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

	HttpListener m_Listener;
	Thread m_Thread;
	readonly object m_Lock = new object();
	readonly Dictionary<string, string> m_KeyByArg = new Dictionary<string, string>();
	readonly List<User> m_Users = new List<User>();
	string m_Version;

	public int Port { get; private set; }

	public GameServer(int port, string version)
	{
		Port = port;
		m_Version = version;
	}

	public void Start()
	{
		if (Port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		m_Listener = new HttpListener();
		m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		m_Listener.Start();
		m_Thread = new Thread(Serve);
		m_Thread.IsBackground = true;
		m_Thread.Start();
	}

	public void Stop()
	{
		m_Listener.Close();
		m_Thread.Join();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = m_Listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			string path = context.Request.Url.AbsolutePath;
			byte[] body;
			if (path.StartsWith("/picture/") && path.EndsWith(".png"))
			{
				context.Response.ContentType = "image/png";
				body = BlankPng;
			}
			else
			{
				string reply = null;
				string[] parts = path.Split('/');
				if (parts.Length == 4 && (parts[1] == "app_ld2" || parts[1] == "app_ld2_real") && parts[2] == "src" && parts[3].EndsWith(".php"))
				{
					lock (m_Lock)
					{
						reply = Answer(parts[3].Substring(0, parts[3].Length - 4), ReadArgument(context.Request));
					}
				}
				if (reply == null)
				{
					context.Response.StatusCode = 404;
					reply = "Not found";
				}
				context.Response.ContentType = "text/plain; charset=utf-8";
				body = Encoding.UTF8.GetBytes(reply);
			}
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	static string ReadArgument(HttpListenerRequest request)
	{
		string form = request.Url.Query.TrimStart('?');
		if (request.HasEntityBody)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				form = reader.ReadToEnd();
			}
		}
		foreach (string pair in form.Split('&'))
		{
			if (pair.StartsWith("P="))
			{
				return WebUtility.UrlDecode(pair.Substring(2));
			}
		}
		return string.Empty;
	}

	// Every reply starts with Result and timestamp; the other keys follow in the order HttpSocket searches them.
	string Answer(string name, string arg)
	{
		string[] args = arg.Split(',');
		StringBuilder sb = new StringBuilder();
		User user = null;
		switch (name)
		{
		case "login":
		case "login2":
			if (arg.Length == 0)
			{
				return Fail();
			}
			string key;
			if (!m_KeyByArg.TryGetValue(arg, out key))
			{
				key = "U" + (m_Users.Count + 1).ToString("D6");
				m_KeyByArg[arg] = key;
				m_Users.Add(new User { m_Key = key });
			}
			user = Find(key);
			Add(sb, "a", user.m_Key);
			Add(sb, "exp", user.m_Exp);
			Add(sb, "level", user.m_Level);
			Add(sb, "top_score7", Best(user, "7"));
			Add(sb, "attention_time", user.m_AttentionTime);
			break;
		case "save_data":
			// key, score, snskey, mode (7|9), exp gained, level
			user = Find(args[0]);
			int score, exp, level;
			if (user == null || args.Length < 4 || !int.TryParse(args[1], out score) || (args[3] != "7" && args[3] != "9"))
			{
				return Fail();
			}
			if (args[2].Length > 0)
			{
				user.m_SnsKey = args[2];
			}
			if (score > Best(user, args[3]))
			{
				user.m_BestScores[args[3]] = score;
			}
			if (args.Length > 4 && int.TryParse(args[4], out exp))
			{
				user.m_Exp += exp;
			}
			if (args.Length > 5 && int.TryParse(args[5], out level) && level > user.m_Level)
			{
				user.m_Level = level;
			}
			Add(sb, "top_score" + args[3], Best(user, args[3]));
			break;
		case "save_data2":
			// key, episode, stage, 0 = game start / 1 = play data
			user = Find(args[0]);
			int episode;
			if (user == null || args.Length < 3 || !int.TryParse(args[1], out episode))
			{
				return Fail();
			}
			user.m_Episode = episode;
			user.m_Stage = args[2];
			Add(sb, "episode", user.m_Episode);
			Add(sb, "stage", user.m_Stage);
			break;
		case "get_rank7_data":
		case "get_rank9_data":
			// key
			user = Find(args[0]);
			if (user == null)
			{
				return Fail();
			}
			string mode = name.Substring(8, 1);
			List<User> ranked = m_Users.Where(u => Best(u, mode) > 0).OrderByDescending(u => Best(u, mode)).ToList();
			Add(sb, "rank", ranked.IndexOf(user) + 1);
			Add(sb, "tuser", ranked.Count);
			sb.Append("<RANKS>");
			for (int i = 0; i < ranked.Count && i < 50; i++)
			{
				User u = ranked[i];
				sb.Append("<RANK no='" + (i + 1) + "' level='" + u.m_Level + "' snskey='" + u.m_SnsKey + "' ukey='" + u.m_Key + "' country='' dcountry='' name='' score='" + Best(u, mode) + "'/>");
			}
			sb.Append("</RANKS>");
			break;
		case "get_items":
		case "save_item":
		case "set_attention_reward":
			// key[, item index 0..19, count added]
			user = Find(args[0]);
			if (user == null)
			{
				return Fail();
			}
			if (name != "get_items")
			{
				int index, count;
				if (args.Length < 3 || !int.TryParse(args[1], out index) || index < 0 || index >= 20 || !int.TryParse(args[2], out count) || user.m_Items[index] + count < 0)
				{
					return Fail();
				}
				user.m_Items[index] += count;
			}
			for (int i = 0; i < 20; i++)
			{
				Add(sb, "item_" + (i + 1).ToString("D2"), user.m_Items[i]);
			}
			if (name == "set_attention_reward")
			{
				user.m_AttentionTime = Now();
				Add(sb, "item_last_utime", user.m_AttentionTime);
			}
			break;
		case "set_version":
			// version
			if (arg.Length == 0)
			{
				return Fail();
			}
			m_Version = arg;
			Add(sb, "num", m_Version);
			break;
		case "get_version":
			Add(sb, "num", m_Version);
			break;
		default:
			return null;
		}
		return "Result='1' timestamp='" + Now() + "'" + sb.ToString();
	}

	static string Fail()
	{
		return "Result='0' timestamp='" + Now() + "'";
	}

	static long Now()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	static void Add(StringBuilder sb, string key, object value)
	{
		sb.Append(" " + key + "='" + value + "'");
	}

	User Find(string key)
	{
		return m_Users.Find(u => u.m_Key == key);
	}

	static int Best(User user, string mode)
	{
		int score;
		user.m_BestScores.TryGetValue(mode, out score);
		return score;
	}

	static void Main(string[] args)
	{
		GameServer server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 8080, args.Length > 1 ? args[1] : "1.0.0");
		server.Start();
		Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + "/ (version " + server.m_Version + ")");
		ManualResetEvent stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) =>
		{
			e.Cancel = true;
			stop.Set();
		};
		stop.WaitOne();
		server.Stop();
	}
}
