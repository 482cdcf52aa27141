// Stand-in for the Unity engine (UnityEngine): WWW, AssetBundle and Caching.
// WWW really fetches: http(s):// on a worker thread (HttpWebRequest), file:// by reading the file. So that runs repeat frame
// for frame, the first look at isDone (or keepWaiting, when a coroutine yields the WWW) waits for the fetch to end, for at
// most FirstWaitMilliseconds of real time; a fetch still running after that stays not done and later looks don't wait.
// A stand-in asset bundle is the bytes of one asset (a text script's UTF-8 text, a PNG image...), answering to any asset name.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public const int FirstWaitMilliseconds = 10000;

		readonly ManualResetEvent m_Done = new ManualResetEvent(false);
		bool m_Waited;
		volatile int m_BytesDownloaded;
		byte[] m_Bytes;
		string m_Error;
		AssetBundle m_AssetBundle;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				ReadFile(url);
			else
				new Thread(Fetch) { IsBackground = true, Name = "WWW " + url }.Start();
		}

		/// <summary>The stand-in keeps no cache: it fetches the URL as new WWW(url) does.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return new WWW(url);
		}

		public string url { get; private set; }

		public bool isDone
		{
			get
			{
				if (!m_Waited) {
					m_Waited = true;
					return m_Done.WaitOne(FirstWaitMilliseconds);
				}
				return m_Done.WaitOne(0);
			}
		}

		public override bool keepWaiting { get { return !isDone; } }

		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : null; } }
		public int bytesDownloaded { get { return m_BytesDownloaded; } }

		/// <summary>The downloaded bytes as a stand-in bundle (null on error), named by the URL's file name.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && isDone && m_Error == null && m_Bytes != null)
					m_AssetBundle = new AssetBundle(m_Bytes, Path.GetFileName(new Uri(url).LocalPath));
				return m_AssetBundle;
			}
		}

		public void Dispose() {}

		void ReadFile(string fileUrl)
		{
			try {
				string path = new Uri(fileUrl).LocalPath;
				m_Bytes = File.ReadAllBytes(path);
				m_BytesDownloaded = m_Bytes.Length;
			}
			catch (Exception e) {
				m_Error = "Couldn't open file " + fileUrl + ": " + e.Message;
			}
			m_Done.Set();
		}

		void Fetch()
		{
			try {
				var request = (HttpWebRequest)WebRequest.Create(url);
				using (var response = (HttpWebResponse)request.GetResponse())
				using (var stream = response.GetResponseStream())
				using (var buffer = new MemoryStream()) {
					var chunk = new byte[16384];
					int n;
					while ((n = stream.Read(chunk, 0, chunk.Length)) > 0) {
						buffer.Write(chunk, 0, n);
						m_BytesDownloaded += n;
					}
					m_Bytes = buffer.ToArray();
				}
			}
			catch (WebException e) {
				var response = e.Response as HttpWebResponse;
				m_Error = response != null ? string.Format("{0} {1}", (int)response.StatusCode, response.StatusDescription) : e.Message;
			}
			catch (Exception e) {
				m_Error = e.Message;
			}
			m_Done.Set();
		}
	}

	public class AssetBundle : Object
	{
		readonly byte[] m_Bytes;

		internal AssetBundle(byte[] bytes, string name)
		{
			m_Bytes = bytes;
			this.name = name;
		}

		/// <summary>The one asset of a stand-in bundle answers to any name while the bundle is loaded.</summary>
		public bool Contains(string name) { return !destroyed; }

		/// <summary>A PNG image becomes a Texture2D, anything else a TextAsset.</summary>
		public Object LoadAsset(string name)
		{
			if (destroyed) return null;
			return Texture2D.IsPng(m_Bytes) ? (Object)LoadAsset(name, typeof(Texture2D)) : LoadAsset(name, typeof(TextAsset));
		}

		/// <summary>TextAsset: the bytes; Texture/Texture2D: a texture sized from the PNG header; GameObject: the placeholder
		/// prefab Resources.Load would give for that name, with what the bytes hold when they are a prefab file; any other type: a blank placeholder asset named name.</summary>
		public Object LoadAsset(string name, Type type)
		{
			if (destroyed) return null;
			if (type == null || type == typeof(Object)) return LoadAsset(name);
			Object asset;
			if (type.IsAssignableFrom(typeof(TextAsset)))
				asset = TextAsset.FromBytes(m_Bytes);
			else if (type.IsAssignableFrom(typeof(Texture2D)))
				asset = Texture2D.FromImageBytes(m_Bytes, name);
			else if (type == typeof(GameObject))
			{
				// a prefab's bundle: the placeholder, with what the bundle's prefab file holds
				GameObject prefab = StandIn.MakePlaceholderPrefab(name);
				if (m_Bytes.Length > 0 && m_Bytes[0] == '{') PrefabFile.Apply(prefab, TextAsset.FromBytes(m_Bytes).text);
				return prefab;
			}
			else
				return StandIn.MakePlaceholderAsset(type, name);
			asset.name = name;
			return asset;
		}

		/// <summary>The bundle is gone at once: Contains is false and the bundle compares equal to null.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			destroyed = true;
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool enabled { get { return true; } }
		public static int expirationDelay { get; set; } = 150 * 24 * 60 * 60;
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;

		public static bool CleanCache()
		{
			StandIn.Log("cache: cleaned");
			return true;
		}

		public static bool MarkAsUsed(string url, int version) { return true; }
	}
}
