/*
 * Turns UTF-8 text, other text, or a file's contents into MD5 hashes written as lowercase hex. The
 * string and stream overloads format the 16 hash bytes as 32 characters. Calc16 keeps only the
 * middle 8 bytes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;

public class Md5Sum
{
	/// <summary>
	/// 计算手动输入的字符串的md5校验值 
	/// </summary>
	/// <returns>The calc.</returns>
	/// <param name="input">手动输入的字符串</param>
	public static string Calc(string input)
	{
		//1.首先将字符串转为Bytes数组
		System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding ();
		byte[] bytes = utf8.GetBytes(input);

		//2.构建MD5对象
		MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
		byte[] data = MD5.ComputeHash(bytes);//3.计算MD5校验值

		//4.因为MD5校验值是一个128位的2进制数,为了使用方便,通常转为16进制表示,即32位
		string hashString = string.Empty;
		// Each byte becomes two hex digits; for example 0x0A gives "a", which is padded to "0a".
		for (int i = 0; i < data.Length; i++)
		{
			hashString += Convert.ToString(data[i], 16).PadLeft(2, '0');
		}
		return hashString.PadLeft(32, '0');
	}

	public static string Calc16(string input)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
		// Converts bytes 4 to 11 as "AB-CD-..."; removing the dashes leaves 16 hex characters. The
		// text is encoded with Encoding.Default, not UTF-8.
		string hashString = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.Default.GetBytes(input)), 4, 8);
		hashString = hashString.Replace("-", "");
		hashString = hashString.ToLower();
		return hashString;
	}

	/// <summary>
	/// 计算文件流的md5校验值
	/// </summary>
	/// <param name="fileStream">文件流</param>
	public static string Calc(FileStream fileStream)
	{                
		//1.构建MD5对象
		MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
		// Hashes from the stream's current position to its end.
		byte[] data = MD5.ComputeHash(fileStream);//3.计算MD5校验值

		// 使用方便转为16进制表示,即32位
		string hashString = string.Empty;
		for (int i = 0; i < data.Length; i++)
		{
			hashString += Convert.ToString(data[i], 16).PadLeft(2, '0');
		}
		return hashString.PadLeft(32, '0');
	}

	/// <summary>
	/// 获取文件的md5值。
	/// </summary>
	/// <returns>The MD5 hash from file.</returns>
	/// <param name="fileName">文件的绝对路径</param>
	public static string GetMD5HashFromFile(string fileName)
	{
		try
		{
			// FileMode.Open throws if the file does not exist; the catch below rethrows it as a
			// plain Exception that keeps only the message.
			using (FileStream file = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				return Md5Sum.Calc(file);
			}
		}
		catch (Exception ex)
		{
			throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
		}
	}
}
