/*
 * Small string helpers that wrap text in a hex colour tag, format without throwing, and shorten
 * large numbers with a letter suffix.
 */
using System;
using System.Text;
using UnityEngine;

public class StringHelper
{
	public static string GetUTF_8(string str)
	{
		Encoding encoding = System.Text.Encoding.Default;
		byte[] bytes = encoding.GetBytes(str);
		return System.Text.Encoding.UTF8.GetString(bytes);
	}

	/// <summary>
	/// Returns an empty string unless the array holds exactly MAX_COLOR entries; with rgb set, only
	/// entries up to index B are written. Each entry becomes uppercase hex padded to two digits, so
	/// 10 gives 0A and 255 gives FF, and the result is the digits in brackets, then the content,
	/// then [-].
	/// </summary>
	public static string GetRgbaTextStr(string content, int[] colorRGBA, bool rgb = false)
	{
		if (colorRGBA.Length != (int)RGBA.MAX_COLOR)
		{
			return string.Empty;
		}

		string strRgbaData = string.Empty;
		int nCount = (int)RGBA.MAX_COLOR;
		if (rgb)
		{
			nCount = (int)RGBA.B + 1;
		}
		for (int i = 0; i < nCount; ++i)
		{
			string colorTmp = colorRGBA[i].ToString("X");
			if (colorTmp.Length < 2)
			{
				strRgbaData += "0";
			}
			strRgbaData += colorTmp;
		}
		return "[" + strRgbaData + "]" + content + "[-]";
	}

	/// <summary>
	/// 安全的字符串格式化。
	/// 有未知原因导致某地方会格式化失败用try catch方式做个错误检测
	/// </summary>
	/// <param name="format"></param>
	/// <param name="args"></param>
	/// <returns></returns>
	public static string SafeStringFormat(string format, params object[] args)
	{
		try
		{
			return string.Format(format, args);
		}
		catch (Exception)
		{
			// On any exception the unformatted pattern is returned, and only the pattern and the
			// argument count are logged.
			Debug.LogError("Format:" + format + " args count:" + (args == null ? 0 : args.Length));
			return format;
		}
	}

	static long[] m_numberShorthandInterval = { 100000000000L, 100000000L, 100000L };
	static string[] m_numberShorthandStr = { "G", "M", "K" };

	/// <summary>
	/// 数字缩写
	/// </summary>
	public static string NumberShorthand(long number)
	{
		int intervalLength = m_numberShorthandInterval.Length;
		int strLength = m_numberShorthandStr.Length;

		// The two arrays are parallel, so a threshold added to one needs a suffix at the same
		// index in the other.
		if (intervalLength != strLength)
		{
			return string.Empty;
		}

		// Thresholds are checked from largest to smallest, and the first one reached wins, with
		// the number divided by a hundredth of that threshold. For example, 250000 matches 100000,
		// is divided by 1000 and becomes 250K, while 99999 matches none and is returned unchanged.
		for (int i = 0; i < intervalLength; i++)
		{
			if (m_numberShorthandInterval[i] <= number)
			{
				number /= (m_numberShorthandInterval[i] / 100);
				return number + m_numberShorthandStr[i];
			}
		}
		return number.ToString();
	}

}
