/*
 * Holds fixed file names, the local bundle folder and the default AES key and IV strings that
 * Crypt falls back on when none are passed.
 */
using LitJson;

namespace AssetLoader
{
	public class AssetSettings
	{
		public const string AssetListFileName = "AssetList.dat";
		public const bool AssetListCrypt = false;	//asset種別リストの暗号化(true:あり)
		/// <summary>
		/// Must encode to 32 UTF-8 bytes to fit the 256-bit key size Crypt sets.
		/// </summary>
		public const string sKy = 											//256bit AES密鍵
			"PLACEHOLDER_AES_KEY_32_BYTES_XXX";
		public const string sIV = 											//256bit AES初期ベクトル
			"PLACEHOLDER_AES_IV_32_BYTES_XXXX";
		public const string AssetDataFileName = "00c04e34d445e31a2159c1bfeb882ba212.dat";
		public const string RemotePackageDataName = "00efe90a8e604a7c840e88d03a67f6b7d8.dat";

		public const string LocalAssetBundlePath = "asset";

	}
}
