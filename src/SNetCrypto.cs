using System;
using System.Security.Cryptography;
using System.Text;

public static class SNetCrypto
{
    /// <summary>
    /// The lowercase hex SHA-256 of the text's UTF-8 bytes, as the service compares passwords.
    /// </summary>
    public static string getHashSha256(string text)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// The service sends news text as Base64 of its UTF-8 bytes.
    /// </summary>
    public static string DecodeString(string encoded)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
    }
}
