/*
 * Returns the MD5 hash of a byte array as 32 lowercase hex characters, removing the dashes from
 * BitConverter's paired output such as "AB-CD".
 */
using System;
using System.IO;
using System.Security.Cryptography;

public class ChecksumCalculator
{
    public ChecksumCalculator()
    {
    }

    public static string Calc(byte[] dataBytes)
    {
        MD5 md5Crypto = MD5.Create();
        byte[] hash = md5Crypto.ComputeHash(dataBytes);
        string hashString = BitConverter.ToString(hash);
        hashString = hashString.Replace("-", string.Empty).ToLower();
        return hashString;
    }
}
