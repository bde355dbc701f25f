/*
 * Small static string helpers: joining with a separator, stripping a prefix or suffix, picking one
 * split token, and reversing. Most of them return an empty string or null for missing input
 * instead of throwing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 字符串工具类
/// </summary>
public static class TkString
{
    /// <summary>
    /// 从List<String>类型创建分隔的字符串
    /// </summary>
	/// <param name="list">字符串列表</param>
    /// <param name="seperator">分隔的字符串</param>
    /// <returns>依据传入list参数生成的结果字符串</returns>
	public static String FromList(List<String> list, string seperator)
    {
        // The list is copied to an array and joined by FromArray; a null list throws here, before
        // FromArray's null check is reached.
        return FromArray(list.ToArray(), seperator);
    }

    /// <summary>
    /// 从String数组类型创建分隔的字符串
    /// </summary>
    /// <param name="arr">字符串数组</param>
    /// <param name="seperator">分隔的字符串</param>
    /// <returns>依据传入数组中内容生成的字符串</returns>
	public static string FromArray(string[] arr, string seperator)
    {
        if (arr == null)
        {
            return string.Empty;
        }

        string returningStr = string.Empty;

        int index = 0;
        // The separator goes before every element except the first, so {"a","b","c"} with ","
        // gives "a,b,c". Null elements add nothing but still receive their separator.
        foreach (var v in arr)
        {
            if (index > 0)
            {
                returningStr += seperator;
            }

            returningStr += v;
            index++;
        }

        return returningStr;
    }

    /// <summary>
    /// 获取str去掉prefix前缀后的字符串
    /// </summary>
    /// <param name="str">检查的字符串</param>
    /// <param name="prefix">前缀</param>
    /// <param name="ignoreCase">是否忽略大小写</param>
    /// <returns>去掉前缀后结果字符串；如果str不以prefix前缀则返回String.Empty</returns>
    public static string GetFromPrefix(string str, string prefix, bool ignoreCase)
    {
        // A null culture makes the comparison use the current culture. An empty result comes both
        // from a mismatch and from str being equal to prefix.
        if (!str.StartsWith(prefix, ignoreCase, null))
        {
            return string.Empty;
        }

        return str.Substring(prefix.Length);
    }

    /// <summary>
    /// 获取str去掉suffix后缀后的字符串
    /// </summary>
    /// <param name="str">检查的字符串</param>
    /// <param name="suffix">后缀</param>
    /// <param name="ignoreCase">是否忽略大小写</param>
    /// <returns>去掉后缀后结果字符串；如果str不以suffix后缀则返回String.Empty</returns>
    public static string GetFromSuffix(string str, string suffix, bool ignoreCase)
    {
        if (!str.EndsWith(suffix, ignoreCase, null))
        {
            return string.Empty;
        }

        // Example: "file.txt" with ".txt" leaves "file".
        return str.Substring(0, str.Length - suffix.Length);
    }

    public static string GetToken(string str, int index, params char[] separator)
    {
        if (str == null)
        {
            return null;
        }

        // Split keeps empty entries, so "a,,b" split on ',' gives "" at index 1 and "b" at index
        // 2. An index past the last token gives null.
        string[] tokens = str.Split(separator);
        if (tokens == null || tokens.Length <= index)
        {
            return null;
        }

        return tokens[index];
    }

    /// <summary>
    /// 倒序字符串
    /// </summary>
    public static string Reverse(String s)
    {
        if (s == null)
        {
            return null;
        }

        char[] ca = s.ToCharArray();
        Array.Reverse(ca);

        return new string(ca);
    }
}
