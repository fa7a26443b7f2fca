/*
 * Stream encryption helpers for derived save classes. Both directions build an AES-CBC object with
 * PKCS7 padding from a passphrase, so data can only be read back with the same sKey it was written
 * with.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 存档加密基类：AES，密钥和向量由 sKey 派生。密钥不对时 Decrypt 抛出 CryptographicException
/// </summary>
public class SaveLoadManagerEncrypter
{
    protected string Key = "dinosaur-card-save-key";

    private static readonly byte[] salt = Encoding.UTF8.GetBytes("dinosaur-card-save-salt");

    protected void Encrypt(Stream inputStream, Stream outputStream, string sKey)
    {
        using (Aes aes = CreateAes(sKey))
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        using (CryptoStream cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write, true))
        {
            inputStream.CopyTo(cryptoStream);
            // FlushFinalBlock writes the padded last block. The CryptoStream is opened with
            // leaveOpen true, so outputStream stays usable afterwards.
            cryptoStream.FlushFinalBlock();
        }
    }

    protected void Decrypt(Stream inputStream, Stream outputStream, string sKey)
    {
        using (Aes aes = CreateAes(sKey))
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        using (CryptoStream cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read, true))
        {
            // leaveOpen true leaves inputStream open after decryption.
            cryptoStream.CopyTo(outputStream);
        }
        outputStream.Flush();
    }

    private static Aes CreateAes(string sKey)
    {
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        byte[] keyBytes = Encoding.UTF8.GetBytes(sKey);
        using (SHA256 sha = SHA256.Create())
        {
            // The key is SHA-256 of the passphrase bytes followed by the salt, which gives 32
            // bytes for AES-256. The IV is the first 16 bytes of SHA-256 of the salt followed by
            // the passphrase, so each passphrase always yields the same IV.
            aes.Key = sha.ComputeHash(Concat(keyBytes, salt));
            byte[] ivHash = sha.ComputeHash(Concat(salt, keyBytes));
            byte[] iv = new byte[16];
            System.Array.Copy(ivHash, iv, 16);
            aes.IV = iv;
        }
        return aes;
    }

    private static byte[] Concat(byte[] a, byte[] b)
    {
        byte[] result = new byte[a.Length + b.Length];
        System.Array.Copy(a, result, a.Length);
        System.Array.Copy(b, 0, result, a.Length, b.Length);
        return result;
    }
}
