/*
 * Computes MD5 digests and returns them as 32-character lowercase hex strings, either from a byte
 * array in memory or by streaming a file in 16 KB blocks; both overloads give the same string for
 * the same bytes.
 */
using System;
using System.Security.Cryptography;
using System.IO;

/*************************
 * Function : Compute MD5 checksum of input data.
 * *****************************/
public class Checksum
{

    public static string Calculate(byte[] input)
    {
        MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
        byte[] res = md.ComputeHash(input);
        string text = String.Empty;
        foreach (byte t in res)
        {
            text = text + System.Convert.ToString(t, 16).PadLeft(2, '0');
        }
        return text;
    }

    public static string Calculate(string path)
    {
        if (!File.Exists(path))
        {
            // A missing path throws instead of returning an empty digest.
            throw new FileNotFoundException(path);
        }

        int SIZE = 1024 * 16;  // 16 KB

        byte[] buffer = new byte[SIZE];

        Stream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        HashAlgorithm algo = new MD5CryptoServiceProvider();
        int read = 0;
        byte[] block = new byte[SIZE];
        while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
        {
            algo.TransformBlock(buffer, 0, read, block, 0);
        }
        // The empty final block completes the hash after the last partial buffer; Hash is only
        // available after this call.
        algo.TransformFinalBlock(buffer, 0, 0);
        string result = BitConverter.ToString(algo.Hash);
        algo.Clear();         // Release HashAlgorithm handle
        fileStream.Close();    // Release file handle
        result = result.Replace("-", String.Empty);
        return result.ToLower();
    }
}
