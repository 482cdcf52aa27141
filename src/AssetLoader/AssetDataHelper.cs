using UnityEngine;
using System.Collections.Generic;
using System.IO;


///*
//+-------------------------------------+
//|AssetListData                        |
//|  +-----------------------------------------------------+
//|  |BundleItems  BundleItem{}                            |
//|  |             ~~revision : int crc32向けver (-1:宣言が無い)
//|  |             ~~bundle_name : string バンドル名
//|  |             ~~crc : uint crcチェック
//|  |             ~~movie : bool 動画ファイルか
//|  |             ~~time_stamp : DateTime バンドル毎のファイルの最終更新の日時
//|  |             ~~bundle_file_size : uint バンドルファイルサイズ
//|  +-----------------------------------------------------+
//|  +-----------------------------------------------------+
//|  |AssetItems   AssetItem{}~~                           |
//|  |             ~~asset_name : string アセット名
//|  |             ~~bundle_name : string アセットが所属しているバンドル名
//|  |             ~~asset_crc : uint crcチェック
//|  +-----------------------------------------------------+
//+-------------------------------------+
//
//PackageListData
//+-------------------------------------+
//|PackageItems AssetListData[]         |
//|             ~~package_name : string   パッケージ名
//|             ~~package_revision : int   パッケージ毎revision
//|             ~~package_data : AssetListData AssetListData
//+-------------------------------------+
//*/

namespace AssetLoader
{

	/// <summary>
	/// パッケージ配列
	/// </summary>
	[System.Serializable]
	public class PackageListData
	{
		/// <summary>
		/// パッケージアイテム配列
		/// </summary>
		public List<Package> PackageItems = new List<Package>();

		/// <summary>
		/// One named package with its revision and its own bundle and asset lists.
		/// </summary>
		[System.Serializable]
		public class Package
		{
			/// <summary>
			/// パッケージ名
			/// </summary>
			public string package_name = null;

			/// <summary>
			/// パッケージバージョン
			/// </summary>
			public int package_revision = -1;

			/// <summary>
			/// リストデータ
			/// </summary>
			public AssetListData package_data = new AssetListData();

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="name">パッケージ Name</param>
			public Package(string name) { this.package_name = name; }
		}
	}

	/// <summary>
	/// AssetList hold data.
	/// </summary>
	[System.Serializable]
	public class AssetListData
	{
		/// <summary>
		/// バンドルアイテム
		/// </summary>
		public List<BundleItem> BundleItems = new List<BundleItem>();

		/// <summary>
		/// アセットアイテム
		/// </summary>
		public List<AssetItem> AssetItems = new List<AssetItem>();

		/// <summary>
		/// Entry for a single bundle file; revision -1 means no revision was declared.
		/// </summary>
		[System.Serializable]
		public class BundleItem
		{
			/// <summary>
			/// CRC版数
			/// </summary>
			public int revision = -1;

			/// <summary>
			/// バンドル名（拡張子付）
			/// </summary>
			public string bundle_name = string.Empty;

			/// <summary>
			/// CRC cache
			/// </summary>
			public uint crc = 0;

			/// <summary>
			/// 動画ファイルか
			/// </summary>
			public bool movie = false;

			/// <summary>
			/// time_stamp index
			/// </summary>
			public System.DateTime time_stamp = System.DateTime.MinValue;

			/// <summary>
			/// バンドルファイルサイズ
			/// </summary>
			public uint bundle_file_size = 0;
		}

		/// <summary>
		/// Maps an asset to the bundle holding it.
		/// </summary>
		[System.Serializable]
		public class AssetItem
		{
			/// <summary>
			/// アセット名
			/// </summary>
			public string asset_name = string.Empty;

			/// <summary>
			/// バンドル名（拡張子付）
			/// </summary>
			public string bundle_name = string.Empty;

			/// <summary>
			/// CRC cache
			/// </summary>
			public uint asset_crc = 0;
		}
	}

	/// <summary>
	/// AssetList Binary IO.
	/// </summary>
	public static class AssetDataHelper
	{

		/// <summary>
		/// PackageListData Packege Binary Wrier Stream메소드.
		/// </summary>
		/// <returns>成功true/失敗false.</returns>
		/// <param name="path">保存するファイルパス.</param>
		/// <param name="data">保存する情報.</param>
		public static bool WriteByPackageListData(string path, PackageListData data)
		{
			Debug.Log("WriteByPackageListData.");
			bool result = false;

			Debug.Log("Write Data. path=" + path);
					
			DirectoryInfo dir = Directory.GetParent(path);
			// GetParent returns null for a root path, so the folder step is skipped there.
			if (dir != null && !dir.Exists) dir.Create();

			try
			{

				using (BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.Create)))
				{
					AssetDataHelper.WriteBinaryStreamByPackageListData(writer, data);
				}
				result = true;

			}
			catch (System.Exception ex)
			{
				Debug.Log("Write Exception err=" + ex.Message);
			}

			return result;
		}

		/// <summary>
		/// PackageListData Packegeを読み Binary Reader メソッド.
		/// </summary>
		/// <returns>読み込んだ情報.</returns>
		/// <param name="path">読んで欲しいファイルパス.</param>
		public static PackageListData ReadByPackageListData(string path)
		{
			Debug.Log("ReadByPackageListData.");
			PackageListData data = new PackageListData();

			Debug.Log("Read Data. path=" + path);

			// A missing file only logs a warning and returns the empty list.
			if (File.Exists(path) == false)
			{
				Debug.LogWarning("not find targetFile. path=" + path);
			}
			else
			{

				try
				{

					using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open)))
					{
						AssetDataHelper.ReadBinaryStreamByPackageListData(reader, data);
					}
				}
				catch (System.Exception ex)
				{
					Debug.Log("Read Exception err=" + ex.Message);
				}
			}
			return data;
		}

		/// <summary>
		/// PackageListData バイナリデータから 読み込みます。
		/// </summary>
		/// <returns>読み込んだ情報.</returns>
		/// <param name="binary_data">バイナリデータ.</param>
		public static PackageListData ReadByPackageListData(byte[] binary_data)
		{
			Debug.Log("ReadByPackageListData.");
			PackageListData data = new PackageListData();

			try
			{
				using (MemoryStream ms = new MemoryStream(binary_data))
				{
					using (BinaryReader reader = new BinaryReader(ms))
					{
						AssetDataHelper.ReadBinaryStreamByPackageListData(reader, data);
					}
				}
			}
			catch (System.Exception ex)
			{
				Debug.Log("Read Exception err=" + ex.Message);
			}

			return data;
		}

		/// <summary>
		/// PackageListData Package BinaryWriter書きます。
		/// </summary>
		/// <param name="w">BinaryWriter.</param>
		/// <param name="data">PackageListData.</param>
		public static void WriteBinaryStreamByPackageListData(BinaryWriter w, PackageListData data)
		{
			if (w == null || data == null) return;
			// Every number is written as a length-prefixed string, not a binary integer, and must
			// be read back with Parse in the same order.
			w.Write(data.PackageItems.Count.ToString());
			for (int i = 0; i < data.PackageItems.Count; ++i)
			{
				PackageListData.Package package = data.PackageItems[i];
				w.Write(package.package_name);
				w.Write(package.package_revision.ToString());
				// The package's bundle and asset lists follow straight after its name and
				// revision, with no length marker.
				AssetDataHelper.WriteBinaryStreamByAssetListData(w, package.package_data);
			}
		}

		/// <summary>
		/// PackageListData Package BinaryReader から読みます。
		/// </summary>
		/// <param name="r">BinaryReader.</param>
		/// <param name="data">PackageListData.</param>
		public static void ReadBinaryStreamByPackageListData(BinaryReader r, PackageListData data)
		{
			if (r == null || data == null) return;
			// Fails with a format error if the stream does not begin with a count string.
			int package_count = int.Parse(r.ReadString());
			for (int i = 0; i < package_count; ++i)
			{
				string package_name = r.ReadString();
				PackageListData.Package package = new PackageListData.Package(package_name);
				package.package_revision = int.Parse(r.ReadString());
				AssetDataHelper.ReadBinaryStreamByAssetListData(r, package.package_data);
				data.PackageItems.Add(package);
			}
		}

		/// <summary>
		/// AssetList hold data Binary Writer Stream method.
		/// </summary>
		/// <param name="w">BinaryWriter.</param>
		/// <param name="data">AssetList hold data.</param>
		public static void WriteBinaryStreamByAssetListData(BinaryWriter w, AssetListData data)
		{
			if (w == null || data == null) return;

			// bundle item-------------------------------
			w.Write(data.BundleItems.Count.ToString());
			for (int i = 0; i < data.BundleItems.Count; ++i)
			{
				AssetListData.BundleItem item = data.BundleItems[i];
				// Field order here must match the reader: revision, name, crc, movie, time stamp,
				// file size.
				w.Write(item.revision.ToString());
				w.Write(item.bundle_name);
				w.Write(item.crc.ToString());
				// Stored as "1" or "0"; the reader treats any nonzero value as true.
				w.Write((item.movie ? 1 : 0).ToString());
				// Written with the current culture's date format, so it is parsed back the same
				// way by the reader.
				w.Write(item.time_stamp.ToString());
				w.Write(item.bundle_file_size.ToString());
			}

			// asset item--------------------------------
			w.Write(data.AssetItems.Count.ToString());
			for (int i = 0; i < data.AssetItems.Count; ++i)
			{
				AssetListData.AssetItem item = data.AssetItems[i];
				// Asset order is name, crc, bundle name, matching the reader.
				w.Write(item.asset_name);
				w.Write(item.asset_crc.ToString());
				w.Write(item.bundle_name);
			}

		}

		/// <summary>
		/// AssetList hold data BinaryReader Stream method.
		/// </summary>
		/// <param name="r">BinaryReader.</param>
		/// <param name="data">AssetList hold data.</param>
		public static void ReadBinaryStreamByAssetListData(BinaryReader r, AssetListData data)
		{
			if (r == null || data == null) return;

			// bundle item-------------------------------
			int bundle_item_count = int.Parse(r.ReadString());
			for (int i = 0; i < bundle_item_count; ++i)
			{
				AssetListData.BundleItem item = new AssetListData.BundleItem();
				item.revision = int.Parse(r.ReadString());
				item.bundle_name = r.ReadString();
				item.crc = uint.Parse(r.ReadString());
				// Any nonzero value reads as a movie, so "2" also counts as true.
				item.movie = (0 == int.Parse(r.ReadString())) ? false : true;
				// Parsed with the current culture, matching how the writer formatted it.
				item.time_stamp = System.DateTime.Parse(r.ReadString());
				item.bundle_file_size = uint.Parse(r.ReadString());
				data.BundleItems.Add(item);
			}

			// asset item--------------------------------
			int asset_item_count = int.Parse(r.ReadString());
			for (int i = 0; i < asset_item_count; ++i)
			{
				AssetListData.AssetItem item = new AssetListData.AssetItem();
				item.asset_name = r.ReadString();
				item.asset_crc = uint.Parse(r.ReadString());
				item.bundle_name = r.ReadString();
				data.AssetItems.Add(item);
			}

		}

		/// <summary>
		/// AssetList hold dataをマージします。
		/// dstの内容をsrcの末尾に追加する。
		/// </summary>
		/// <returns>成功true/失敗false.</returns>
		/// <param name="src">Source元ファイル.</param>
		/// <param name="dst">Destination.</param>
		public static bool MergeAssetListData(AssetListData src, AssetListData dst)
		{
			bool result = false;
			try
			{
				// These checks only log; a null list then throws below and the method returns
				// false.
				if (src == null || src.BundleItems == null || src.AssetItems == null) Debug.LogWarning("src is null.");
				if (dst == null || dst.BundleItems == null || dst.AssetItems == null) Debug.LogWarning("dst is null.");

				src.BundleItems.AddRange(dst.BundleItems);
				src.AssetItems.AddRange(dst.AssetItems);
				result = true;

			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e.Message);
			}

			return result;
		}

	}
}
