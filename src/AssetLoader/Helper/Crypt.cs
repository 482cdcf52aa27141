/*
 * Encrypts and decrypts strings and byte arrays with Rijndael in CBC mode, using 256-bit keys,
 * 256-bit blocks and PKCS7 padding. Each method builds its own cipher object, so calls share no
 * state, and a null or empty key or IV falls back to the defaults in AssetSettings. The string
 * pair carries ciphertext as Base64 text of UTF-8 bytes, while the byte pair works on raw bytes.
 * Data written by one overload is read back by its matching overload with the same key and IV.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace AssetLoader.Helper
{
	public class Crypt
	{
		public Crypt ()
		{
		}

		public static string encrypt(string encrypt_data,string prm_key = null , string prm_iv = null){
			if(string.IsNullOrEmpty(prm_key)){
				prm_key = AssetSettings.sKy;
			}
			if(string.IsNullOrEmpty(prm_iv)){
				prm_iv = AssetSettings.sIV;
			}



			string encrypt_cd;
			
			//出力する変数
			string cd = encrypt_data;
			//暗号化
			RijndaelManaged rijndael = new RijndaelManaged();
			// With 32-byte blocks PKCS7 always adds 1 to 32 bytes: a 40-byte plaintext becomes 64
			// bytes of ciphertext, and a 64-byte one becomes 96.
			rijndael.Padding = PaddingMode.PKCS7;
			rijndael.Mode = CipherMode.CBC;
			rijndael.KeySize = 256;
			rijndael.BlockSize = 256;
			byte[] encrypt_bytes = null;
			byte[] encrypt_src = null;
			byte[] enc_key = new Byte[0];
			byte[] enc_iv = new Byte[0];
			
			// The key and IV strings are used as raw UTF-8 bytes, so each must encode to exactly
			// 32 bytes to match KeySize and BlockSize, or CreateEncryptor throws.
			enc_key = Encoding.UTF8.GetBytes(prm_key);
			enc_iv = Encoding.UTF8.GetBytes(prm_iv);
			
			ICryptoTransform encryptor = rijndael.CreateEncryptor(enc_key, enc_iv);
			MemoryStream memory_stream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(
				memory_stream, encryptor, CryptoStreamMode.Write);
			
			encrypt_src = Encoding.UTF8.GetBytes(cd);
			cryptoStream.Write(encrypt_src, 0, encrypt_src.Length);
			// FlushFinalBlock writes the padded last block; taking the array before it would lose
			// the final 32 bytes.
			cryptoStream.FlushFinalBlock();
			encrypt_bytes = memory_stream.ToArray();
			// Base64 lets the binary ciphertext be kept as text; decrypt reverses this step before
			// deciphering.
			encrypt_cd = System.Convert.ToBase64String(encrypt_bytes);
			
			//実行
			return encrypt_cd;
		}
		public static byte[] encrypt(byte[] encrypt_data,string prm_key = null , string prm_iv = null){
			if(string.IsNullOrEmpty(prm_key)){
				prm_key = AssetSettings.sKy;
			}
			if(string.IsNullOrEmpty(prm_iv)){
				prm_iv = AssetSettings.sIV;
			}

			RijndaelManaged rijndael = new RijndaelManaged();
			rijndael.Padding = PaddingMode.PKCS7;
			rijndael.Mode = CipherMode.CBC;
			rijndael.KeySize = 256;
			rijndael.BlockSize = 256;
			byte[] encrypt_bytes = null;
			byte[] enc_key = Encoding.UTF8.GetBytes(prm_key);
			byte[] enc_iv = Encoding.UTF8.GetBytes(prm_iv);
			
			ICryptoTransform encryptor = rijndael.CreateEncryptor(enc_key, enc_iv);

			using(MemoryStream memory_stream = new MemoryStream()){
				using(CryptoStream cryptoStream = new CryptoStream(memory_stream, encryptor, CryptoStreamMode.Write)){

					cryptoStream.Write(encrypt_data, 0, encrypt_data.Length);
					cryptoStream.FlushFinalBlock();
					// The array is taken inside the using blocks, after the final block is flushed
					// and before the streams are disposed.
					encrypt_bytes = memory_stream.ToArray();

					cryptoStream.Close();
				}
				memory_stream.Close();
			}
			//実行
			return encrypt_bytes;
		}
		public static string decrypt(string decrypt_data,string prm_key = null , string prm_iv = null){
			if(string.IsNullOrEmpty(prm_key)){
				prm_key = AssetSettings.sKy;
			}
			if(string.IsNullOrEmpty(prm_iv)){
				prm_iv = AssetSettings.sIV;
			}

			string decrypt_cd;

			//復号化対象
			string cd = decrypt_data;
			
			//復号化
			//戻り値用
			string dcd;
			RijndaelManaged rijndael = new RijndaelManaged();
			rijndael.Padding = PaddingMode.PKCS7;
			rijndael.Mode = CipherMode.CBC;
			rijndael.KeySize = 256;
			rijndael.BlockSize = 256;
			
			byte[] decrypt_src = new byte[0];
			byte[] dec_key = new Byte[0];
			byte[] dec_iv = new Byte[0];
			
			dec_key = Encoding.UTF8.GetBytes(prm_key);
			dec_iv = Encoding.UTF8.GetBytes(prm_iv);
			
			ICryptoTransform decryptor = rijndael.CreateDecryptor(dec_key, dec_iv);
			//文字列をバイト型配列に戻す
			decrypt_src = Convert.FromBase64String(cd);
			//復号化されたデータを格納するためのバイト型配列
			byte[] decrypt_bytes = new byte[decrypt_src.Length];
			//メモリストリームの作成
			MemoryStream memoryStream = new MemoryStream(decrypt_src);
			CryptoStream cryptoStream = new CryptoStream(
				memoryStream, decryptor, CryptoStreamMode.Read);
			// Read until the stream ends; only the bytes actually returned are decoded.
			int read_len = 0;
			int read_cnt;
			// Read may return fewer bytes than asked, so the loop repeats until it returns 0; the
			// stream strips the padding, so a 64-byte ciphertext of 40 bytes of text ends with
			// read_len 40.
			while((read_cnt = cryptoStream.Read(decrypt_bytes, read_len, decrypt_bytes.Length - read_len)) > 0){
				read_len += read_cnt;
			}
			dcd = Encoding.UTF8.GetString(decrypt_bytes, 0, read_len);
			decrypt_cd = dcd;
			return decrypt_cd;
		}
		public static byte[] decrypt(byte[] decrypt_data,string prm_key = null , string prm_iv = null){
			if(string.IsNullOrEmpty(prm_key)){
				prm_key = AssetSettings.sKy;
			}
			if(string.IsNullOrEmpty(prm_iv)){
				prm_iv = AssetSettings.sIV;
			}

			RijndaelManaged rijndael = new RijndaelManaged();
			rijndael.Padding = PaddingMode.PKCS7;
			rijndael.Mode = CipherMode.CBC;
			rijndael.KeySize = 256;
			rijndael.BlockSize = 256;
			
			// Sized to the ciphertext length, then trimmed to the plaintext length after reading.
			byte[] decrypt_bytes = new byte[decrypt_data.Length];
			byte[] dec_key = Encoding.UTF8.GetBytes(prm_key);
			byte[] dec_iv = Encoding.UTF8.GetBytes(prm_iv);

			ICryptoTransform decryptor = rijndael.CreateDecryptor(dec_key, dec_iv);

			using(MemoryStream memoryStream = new MemoryStream(decrypt_data) ){
				using(CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)){

					int read_len = 0;
					int read_cnt;
					// A wrong key or IV or damaged data usually fails the PKCS7 padding check and
					// throws CryptographicException during these reads.
					while((read_cnt = cryptoStream.Read(decrypt_bytes, read_len, decrypt_bytes.Length - read_len)) > 0){
						read_len += read_cnt;
					}
					Array.Resize(ref decrypt_bytes, read_len);

					cryptoStream.Close();
				}
				memoryStream.Close();
			}
			return decrypt_bytes;
		}
	}
}
