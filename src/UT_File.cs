/*
 * Copies a file in 2048-byte chunks, replacing any existing destination and reporting progress as
 * a whole percentage through an optional callback.
 */
using UnityEngine;
using System.IO;

class UT_File
{
	public static bool CopyFile(string sourcePath, string dstPath, System.Action<int> callback = null)
	{
		if (!File.Exists(sourcePath))
		{
			Debug.LogError("file not found: " + sourcePath);
			return false;
		}
		if (File.Exists(dstPath))
		{
			File.Delete(dstPath);
		}

		Stream inStream = null;
		Stream outStream = null;
		try
		{
			inStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
			outStream = new FileStream(dstPath, FileMode.Create, FileAccess.Write);

			byte[] buffer = new byte[2048];
			int readLength = inStream.Read(buffer, 0, buffer.Length);
			long curLength = 0;
			while (readLength > 0)
			{
				outStream.Write(buffer, 0, readLength);
				curLength += readLength;
				if (callback != null)
				{
					// Progress is bytes copied times 100, divided by the source length, so a
					// 5000-byte file reports 40, 81, then 100. An empty source never triggers the
					// callback and produces an empty copy.
					callback((int)(curLength * 100 / inStream.Length));
				}
				readLength = inStream.Read(buffer, 0, buffer.Length);
			}
		}
		catch (IOException e)
		{
			// Only IOException is turned into a false return; other exceptions propagate after the
			// finally block has closed both streams.
			Debug.LogError(e.Message);
			return false;
		}
		finally
		{
			if (inStream != null)
			{
				inStream.Close();
			}
			if (outStream != null)
			{
				outStream.Close();
			}
		}
		return true;
	}
}
