// Stand-in for the game's server (API server and asset server), which is not rebuilt: a small
// HTTP program on 127.0.0.1 that answers every route src/WebAPI calls from the JSON files under
// data/ (filling in the ids a request names), keeps each player's state for the run (by identity
// key) as the requests change it, serves the asset package list and bundle files, and answers
// chosen errors (from the command line or a test). No game rules beyond what a reply needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>Each request received so far, in order, as "METHOD /path" (a copy).</summary>
		public List<string> Requests { get { lock (sync) return new List<string>(requests); } }
		public string Url { get; private set; }
		/// <summary>Print one line per request to stdout.</summary>
		public bool Log = true;

		class Failure
		{
			public string path;
			public int errorCode;
			public int status;
			public int times;
		}

		/// <summary>The data files (data/ beside the program); a file in overrideDir takes the place of its namesake.</summary>
		string dataDir, overrideDir;
		HttpListener listener;
		Thread thread;
		readonly object sync = new object();
		readonly List<Failure> failures = new List<Failure>();
		readonly List<string> requests = new List<string>();
		readonly Dictionary<string, string> lastBodies = new Dictionary<string, string>();

		/// <summary>The server on data/ beside the program; dataDir, when given, holds files that replace their namesakes
		/// (e.g. a system.json in maintenance or asking for an update).</summary>
		public Server(string dataDir = null)
		{
			this.dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
			overrideDir = dataDir;
			LoadData();
			SetupRoutes();
		}

		/// <summary>Starts listening on http://127.0.0.1:port/ (0 = a free port) and returns the port.</summary>
		public int Start(int port = 0)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Url = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
			return port;
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		/// <summary>The next `times` requests whose path contains pathContains are answered with HTTP 200 {"errorCode": errorCode}.</summary>
		public void FailNext(string pathContains, int errorCode, int times = 1)
		{
			lock (sync) failures.Add(new Failure { path = pathContains, errorCode = errorCode, times = times });
		}

		/// <summary>The next `times` requests whose path contains pathContains are answered with that HTTP status (e.g. 500).</summary>
		public void FailNextStatus(string pathContains, int httpStatus, int times = 1)
		{
			lock (sync) failures.Add(new Failure { path = pathContains, status = httpStatus, times = times });
		}

		/// <summary>A failure given on the command line, "PATH:CODE[:TIMES]": the next TIMES (1) requests whose path contains
		/// PATH are answered with CODE, an HTTP status when it is from 400 to 599, else an errorCode (10 maintenance,
		/// 11 new master data, 12 forced update, 100 expired token, any other an error).</summary>
		public void Fail(string spec)
		{
			string[] p = spec.Split(':');
			int code = int.Parse(p[1]), times = p.Length > 2 ? int.Parse(p[2]) : 1;
			if (code >= 400 && code < 600) FailNextStatus(p[0], code, times);
			else FailNext(p[0], code, times);
		}

		/// <summary>The last body sent to a path, as a dictionary (objects, lists, long, double, string, bool).</summary>
		public Dictionary<string, object> LastBody(string path)
		{
			string body;
			lock (sync)
			{
				if (!lastBodies.TryGetValue(path, out body)) return null;
			}
			return ToPlain(JsonMapper.ToObject(body)) as Dictionary<string, object>;
		}

		void Serve()
		{
			HttpListener l = listener;
			while (l.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = l.GetContext();
				}
				catch (Exception)
				{
					break;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Console.WriteLine("GameServer: " + e.Message);
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest req = context.Request;
			string method = req.HttpMethod.ToUpper();
			string path = req.Url.AbsolutePath;
			string body;
			using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}

			Failure failure = null;
			lock (sync)
			{
				requests.Add(method + " " + path);
				if (body.Length > 0) lastBodies[path] = body;
				failure = failures.Find(f => path.Contains(f.path));
				if (failure != null && --failure.times <= 0) failures.Remove(failure);
				// system.json "maintenance": every API request is answered as in maintenance
				if (failure == null && path.StartsWith("/api/") && Has(system, "maintenance") && (bool)system["maintenance"]) failure = new Failure { errorCode = 10 };
			}

			int status = 200;
			byte[] bytes;
			string contentType = "application/json; charset=utf-8";
			if (failure != null && failure.status != 0)
			{
				status = failure.status;
				bytes = Encoding.UTF8.GetBytes("{\"error\":\"stand-in failure\"}");
			}
			else if (failure != null)
			{
				bytes = Encoding.UTF8.GetBytes("{\"errorCode\":" + failure.errorCode + "}");
			}
			else
			{
				object reply;
				try
				{
					JsonData json = body.Trim().Length > 0 ? JsonMapper.ToObject(body) : new JsonData();
					reply = Dispatch(method, path, json);
				}
				catch (Exception e)
				{
					reply = null;
					status = 500;
					Console.WriteLine("GameServer: " + method + " " + path + ": " + e);
				}
				if (reply == null)
				{
					if (status == 200) status = 404;
					bytes = Encoding.UTF8.GetBytes("{\"error\":\"not found\"}");
				}
				else if (reply is byte[])
				{
					bytes = (byte[])reply;
					contentType = "application/octet-stream";
				}
				else if (reply is string)
				{
					bytes = Encoding.UTF8.GetBytes((string)reply);
					contentType = "text/html; charset=utf-8";
				}
				else
				{
					bytes = Encoding.UTF8.GetBytes(((JsonData)reply).ToJson());
				}
			}

			HttpListenerResponse res = context.Response;
			res.StatusCode = status;
			res.ContentType = contentType;
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.OutputStream.Close();
			if (Log) Console.WriteLine(method + " " + path + " " + status);
		}

		/// <summary>Start from the command line: GameServer.exe [--port N] [--data DIR] [--fail PATH:CODE[:TIMES]]...;
		/// serves until killed. DIR holds data files that replace the default ones (see Fail for the failures).</summary>
		public static void Main(string[] args)
		{
			int port = 0;
			string data = null;
			List<string> fails = new List<string>();
			for (int i = 0; i < args.Length - 1; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--data") data = args[i + 1];
				if (args[i] == "--fail") fails.Add(args[i + 1]);
			}
			Server server = new Server(data);
			foreach (string spec in fails) server.Fail(spec);
			server.Start(port);
			Console.WriteLine("GameServer listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}

		// ---- JSON helpers ----

		static object ToPlain(JsonData d)
		{
			if (d == null) return null;
			if (d.IsObject)
			{
				Dictionary<string, object> o = new Dictionary<string, object>();
				foreach (string k in d.Keys) o[k] = ToPlain(d[k]);
				return o;
			}
			if (d.IsArray)
			{
				List<object> l = new List<object>();
				for (int i = 0; i < d.Count; i++) l.Add(ToPlain(d[i]));
				return l;
			}
			if (d.IsInt) return (long)(int)d;
			if (d.IsLong) return (long)d;
			if (d.IsDouble) return (double)d;
			if (d.IsBoolean) return (bool)d;
			return (string)d;
		}

		static JsonData Obj()
		{
			JsonData d = new JsonData();
			d.SetJsonType(JsonType.Object);
			return d;
		}

		static JsonData Arr()
		{
			JsonData d = new JsonData();
			d.SetJsonType(JsonType.Array);
			return d;
		}

		/// <summary>A deep copy, built node by node: LitJson keeps a node's JSON text until that node itself changes, so a
		/// copy through ToJson could miss a change made deeper down.</summary>
		static JsonData Clone(JsonData d)
		{
			if (d == null) return null;
			if (d.IsObject)
			{
				JsonData o = Obj();
				foreach (string k in d.Keys) o[k] = Clone(d[k]);
				return o;
			}
			if (d.IsArray)
			{
				JsonData a = Arr();
				foreach (JsonData x in d) a.Add(Clone(x));
				return a;
			}
			if (d.IsInt) return new JsonData((int)d);
			if (d.IsLong) return new JsonData((long)d);
			if (d.IsDouble) return new JsonData((double)d);
			if (d.IsBoolean) return new JsonData((bool)d);
			return new JsonData((string)d);
		}

		static int Int(JsonData d)
		{
			return (int)Id(d);
		}

		static long Id(JsonData d)
		{
			return d == null ? 0 : long.Parse(d.ToString());
		}

		static bool Has(JsonData d, string key)
		{
			return d != null && d.IsObject && d.ContainsKey(key);
		}
	}
}
