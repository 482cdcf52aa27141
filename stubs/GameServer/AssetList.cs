// Stand-in for the game's asset server: the package list (the binary format AssetLoader's
// AssetDataHelper reads, not encrypted) built from data/assets.json, and the bundle files. By the
// stand-in convention a bundle holds one asset and is just that asset's bytes: a drama script is
// its text file under data/assets/, any other asset a few placeholder bytes.
using System;
using System.IO;
using System.Text;
using LitJson;

namespace GameServer
{
	public partial class Server
	{
		public const string PackageListFile = "00efe90a8e604a7c840e88d03a67f6b7d8.dat";

		/// <summary>The bundle that holds an asset: "WorldMapIcons/Icon_1.prefab" → "WorldMapIcons_Icon_1.prefab.unity3d";
		/// a movie (movie=1, not a bundle) is its own file, which the game plays from {asset folder}/{name}.</summary>
		public static string BundleName(string assetName)
		{
			if (assetName.EndsWith(".mp4")) return assetName;
			return assetName.Replace('/', '_') + ".unity3d";
		}

		/// <summary>
		/// PackageListData: every field a BinaryWriter string, numbers as decimal text:
		/// count, { name, revision, bundleCount, { revision, bundle_name, crc, movie, time_stamp, size }*, assetCount, { asset_name, asset_crc, bundle_name }* }*.
		/// </summary>
		byte[] PackageList()
		{
			int revision = (int)Id(system["revision"]);
			string timeStamp = new DateTime(2016, 4, 1, 12, 0, 0).ToString();
			MemoryStream ms = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(ms, new UTF8Encoding(false)))
			{
				JsonData packages = assets["packages"];
				w.Write(packages.Count.ToString());
				foreach (JsonData package in packages)
				{
					JsonData names = package["assets"];
					w.Write((string)package["name"]);
					w.Write(revision.ToString());
					w.Write(names.Count.ToString());
					foreach (JsonData name in names)
					{
						byte[] bytes = AssetBytes((string)name);
						w.Write(revision.ToString());
						w.Write(BundleName((string)name));
						w.Write(Crc32(bytes).ToString());
						w.Write(((string)name).EndsWith(".mp4") ? "1" : "0");
						w.Write(timeStamp);
						w.Write(bytes.Length.ToString());
					}
					w.Write(names.Count.ToString());
					foreach (JsonData name in names)
					{
						w.Write((string)name);
						w.Write(Crc32(AssetBytes((string)name)).ToString());
						w.Write(BundleName((string)name));
					}
				}
			}
			return ms.ToArray();
		}

		/// <summary>The bytes of a listed bundle, or null (404) for a name not in the list.</summary>
		byte[] BundleBytes(string bundleName)
		{
			foreach (JsonData package in assets["packages"])
			{
				foreach (JsonData name in package["assets"])
				{
					if (BundleName((string)name) == bundleName) return AssetBytes((string)name);
				}
			}
			return null;
		}

		/// <summary>data/assets/{asset_name} if it exists; otherwise placeholder bytes that are not UTF-8 text.</summary>
		byte[] AssetBytes(string assetName)
		{
			string file = Path.Combine(Path.Combine(dataDir, "assets"), assetName);
			if (File.Exists(file)) return File.ReadAllBytes(file);
			if (assetName.EndsWith(".png")) return new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			return new byte[] { 0xFF, 0x00, 0x62, 0x75, 0x6E, 0x64, 0x6C, 0x65 };
		}

		/// <summary>CRC-32 (IEEE 802.3, as zlib computes it) of the bundle bytes.</summary>
		public static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return ~crc;
		}
	}
}
