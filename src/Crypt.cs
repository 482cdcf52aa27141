/*
 * Encrypts and decrypts whole streams with AES, copying 1024 bytes at a time through a
 * CryptoStream. Both directions derive the key and IV from the password through PBKDF2 in
 * GenerateKeyFromPassword, so data reads back only with the same password and SALT. Failures are
 * logged and returned as false rather than thrown.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Crypt
{
    /// <summary>
    /// Changing SALT changes every derived key, so data encrypted before the change no longer
    /// decrypts.
    /// </summary>
    public static readonly byte[] SALT = Encoding.UTF8.GetBytes("REPLACE_WITH_YOUR_SALT_VALUE");

    /// <summary>
    /// Encrypt data with AES.
    /// </summary>
    /// <param name="dst">output encrypted data to this stream.</param>
    /// <param name="src">encrypt these data.</param>
    /// <param name="password">password to encrypt.</param>
    public static bool Encrypt(Stream dst, Stream src, string password)
    {
        try
        {
            using (var rijndael = new RijndaelManaged())
            {
                GenerateKeyFromPassword(rijndael, password);

                // Disposing the CryptoStream at the end of this block writes the final padded
                // block; dst is incomplete until then.
                using (var encryptor = rijndael.CreateEncryptor())
                using (var writer = new CryptoStream(dst, encryptor, CryptoStreamMode.Write))
                {
                    const int BUFFER_LENGTH = 1024;

                    int length = 0;
                    byte[] buffer = new byte[BUFFER_LENGTH];

                    while ((length = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(buffer, 0, length);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // On failure, dst may already hold part of the output.
            AppDebug.Log(e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Decrypt data with AES.
    /// </summary>
    /// <param name="dst">output decrypted data to this stream.</param>
    /// <param name="src">decrypt these data.</param>
    /// <param name="password">password to decrypt.</param>
    public static bool Decrypt(Stream dst, Stream src, string password)
    {
        try
        {
            using (var rijndael = new RijndaelManaged())
            {
                GenerateKeyFromPassword(rijndael, password);

                using (var decryptor = rijndael.CreateDecryptor())
                using (var reader = new CryptoStream(src, decryptor, CryptoStreamMode.Read))
                {
                    const int BUFFER_LENGTH = 1024;

                    int length = 0;
                    byte[] buffer = new byte[BUFFER_LENGTH];

                    // A wrong password usually fails only at the padding check on the final block,
                    // after earlier garbage blocks were already written to dst.
                    while ((length = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dst.Write(buffer, 0, length);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            AppDebug.Log(e.Message);
            return false;
        }

        return true;
    }

    static void GenerateKeyFromPassword(RijndaelManaged rijndael, string password)
    {
        var rfc = new Rfc2898DeriveBytes(password, SALT);
        rfc.IterationCount = 256;

        // With the RijndaelManaged defaults of a 256-bit key and a 128-bit block, this takes the
        // first 32 derived bytes as the Key and the next 16 as the IV.
        rijndael.Key = rfc.GetBytes(rijndael.KeySize / 8);
        rijndael.IV = rfc.GetBytes(rijndael.BlockSize / 8);
    }
}
