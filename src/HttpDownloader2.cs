/*
 * Downloads one URL into a directory. If a final file is already present with a length equal to
 * TotalLength and a matching checksum, it is reused. Otherwise bytes are written to a sibling
 * .download file, resuming from that file's length with an HTTP range request. The file is then
 * checked for length and, when FileChecksum is set, for checksum, and renamed to the final name.
 * Up to three tries run, with a three-second pause after each failure. Callers poll IsDone,
 * Success, DownloadedLength and errorCode, and Stop sets a flag that the read loop checks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Threading;

/// <summary>
/// HttpDownload 类.
/// </summary>
public class HttpDownloader2 : IDisposable
{
    private const int BUFFER_SIZE = 1024 * 4;
    private const int MAX_TRY_COUNT = 3;
    private const int TRY_INTERVAL = 3;
    private const int TIMEOUT = 1000 * 15;
    
    private HttpWebRequest _request;
    private string _url;
    private Thread _thread;

    /// <summary>
    /// When totalLength is 0, the length comes from a blocking HEAD request made here in the
    /// constructor. The file name is the text after the last '/'; for example, a URL ending in
    /// /res/pack.zip gives pack.zip.
    /// </summary>
    public HttpDownloader2(string url, string checksum = null, long totalLength = 0)
    {
        _url = url;
        TotalLength = totalLength == 0 ? _GetLength(url) : totalLength;
        FileChecksum = checksum;

        int index = url.LastIndexOf('/');
        DownloadFileName = url.Substring(index + 1);
    }   

    /// <summary>
    /// 下载文件名.
    /// </summary>
    public string DownloadFileName{ get; private set; }
    
    public string DownloadFileFullPath { get; private set; }
    
    public long TotalLength{ get; private set; }
    
    public long DownloadedLength{ get; private set; }    
    
    public byte[] Data{ get; private set; }
    
    public string FileChecksum { get; private set; }
    
    public bool Success{ get; private set; }   
    
    public bool IsDone{ get; private set; }
    
    public bool IsStop{ get; private set; }
    
    /// <summary>
    /// 0 -> 无错误
    /// 1 -> web错误
    /// 2 -> IO错误
    /// 3 -> 其它错误
    /// 4 -> 加密校验错误
    /// 5 -> 其它
    /// </summary>
    public int errorCode { get; private set; }

    public void Download()
    {
        Download(Application.temporaryCachePath);
    }
    
    public void Download(string directory)
    {
        IsStop = false;
        IsDone = false;
        Success = false;

        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);

        DownloadFileFullPath = Path.Combine(directory, DownloadFileName);        
        // A final file with the wrong length or checksum is deleted and downloaded again. A
        // matching file ends the call at once with Success set.
        if (File.Exists(DownloadFileFullPath))
        {
            bool isError = false;            
            DownloadedLength = new FileInfo(DownloadFileFullPath).Length;

            //已下载内容长度校验
            if (DownloadedLength == TotalLength)
            {
                if (FileChecksum != null && FileChecksum != Checksum.Calculate(DownloadFileFullPath))
                {
                    isError = true;
                }
            }
            else
            {
                isError = true;
            }

            if (isError)
            {
                File.Delete(DownloadFileFullPath);
                UnityEngine.Debug.Log("downloaded file check error, delete it. -- " + DownloadFileFullPath);
            }
            else
            {
                IsDone = true;
                Success = true;
                return;
            }
        }

        for (int tryCount = 0; tryCount < MAX_TRY_COUNT; tryCount++)
        {
            errorCode = 0;
            // OpenOrCreate keeps bytes from an earlier try or run. DownloadedLength therefore
            // starts at the partial file's length, and the request asks only for the rest.
            string tempFileFullPath = DownloadFileFullPath + ".download";
            using (FileStream fs = new FileStream(tempFileFullPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {             
                DownloadedLength = fs.Length;
                // A TotalLength of -1 (no Content-Length in the HEAD response) downloads to the end.
                if (DownloadedLength < TotalLength || TotalLength < 0)
                {
                    //下载                                          
                    _CreateRequest(fs);

                    // A stop returns without setting Success and leaves the partial file for a
                    // later resume.
                    if (IsStop)
                        return;
                }
            }

            //校验
            if (DownloadedLength == TotalLength)
            {
                if (FileChecksum == null)
                {
                    Success = true;
                }
                else if (FileChecksum == Checksum.Calculate(tempFileFullPath))
                {
                    Success = true;
                }
                else
                {
                    // A checksum mismatch deletes the temp file, so the next try starts from zero.
                    // A short file is kept instead, and the next try resumes from its length.
                    errorCode = 4;
                    File.Delete(tempFileFullPath);
                    UnityEngine.Debug.LogError("delete illegal file: " + tempFileFullPath);
                }
            }
            else if(errorCode == 0)
            {
                // Code 5 marks a length mismatch that no exception from the request explained. A
                // file longer than TotalLength is deleted, so the next try starts from zero.
                errorCode = 5;
                if (DownloadedLength > TotalLength)
                    File.Delete(tempFileFullPath);
            }           

            if (Success)
            {
                //临时下载文件重命名为正式文件
                File.Move(tempFileFullPath, DownloadFileFullPath);
                break;
            }
            else
            {
                UnityEngine.Debug.LogError("error code: " + errorCode);
                UnityEngine.Debug.Log(string.Format("Download file {0} failed, try time: {1}.", _url, tryCount + 1));
                // This pause also follows the last failed try, before IsDone is set.
                Thread.Sleep(TRY_INTERVAL * 1000);
            }
        }

        // IsDone is set whatever the outcome; Success tells whether the file was moved into place.
        IsDone = true;
    }

    public void DownloadAsync()
    {
        DownloadAsync(Application.temporaryCachePath);
    }

    public void DownloadAsync(string directory)
    {
        // Exceptions that escape Download, such as from creating the directory or renaming the
        // file, are logged. IsDone is then set so a caller polling it stops waiting.
        _thread = new Thread(() =>
        {
            try
            {
                Download(directory);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("DownloadAsync failed. " + e.Message);
                IsDone = true;
            }

        });
        _thread.IsBackground = true;
        _thread.Start();
    }
    
    public void Stop()
    {
        // Stop only sets a flag. The flag is checked between chunk reads, so a read blocked on the
        // network can delay the stop by up to TIMEOUT.
        IsStop = true;

    }
    
    public void Dispose()
    {
        _request = null;
        if (_thread != null)
        {
            // Aborting leaves the partial .download file on disk for a later resume.
            _thread.Abort();
            _thread = null;
        }
    }

    private void _CreateRequest(FileStream fs)
    {
        try
        {
            _request = (HttpWebRequest)WebRequest.Create(_url);
            _request.ReadWriteTimeout = TIMEOUT;            
            _request.Timeout = TIMEOUT;
            // Asks for everything from DownloadedLength onward; for example, 10240 bytes already
            // on disk requests from byte 10240.
            _request.AddRange((int)DownloadedLength);         

            HttpWebResponse res = (HttpWebResponse)_request.GetResponse();
            // A server that ignores the range sends the whole file, which replaces the partial one.
            if (res.StatusCode != HttpStatusCode.PartialContent)
            {
                DownloadedLength = 0;
                fs.SetLength(0);
            }
            fs.Seek(DownloadedLength, SeekOrigin.Begin);
            using (Stream resStream = res.GetResponseStream())
            {
                resStream.ReadTimeout = TIMEOUT;
                byte[] buffer = new byte[BUFFER_SIZE];                          
                int length = resStream.Read(buffer, 0, buffer.Length);
                while (length > 0)
                {
                    if (IsStop)
                    {
                        IsDone = true;
                        break;
                    }

                    fs.Write(buffer, 0, length);
                    DownloadedLength += length;
                    // Flushing after each 4 KB chunk keeps the on-disk length in step with
                    // DownloadedLength, which the next try or run resumes from.
                    fs.Flush();
                    length = resStream.Read(buffer, 0, buffer.Length);
                }
                // length is 0 after the stream ends normally, or the size of the last unwritten
                // chunk when stopped.
                UnityEngine.Debug.Log(string.Format("[HttpDownloader] downloaded length: {0}, length: {1}.", DownloadedLength, length));
                if (TotalLength < 0 && length == 0)
                    TotalLength = DownloadedLength;
            }
        }
        catch (WebException e)
        {
            // Web failures map to 1, IO failures to 2 and anything else to 3. DownloadedLength
            // keeps the bytes already written, so the next try resumes after them.
            errorCode = 1;
            UnityEngine.Debug.LogError(string.Format("Download file [{0}] failed, caught web exception. Message -> {1}\n, StackTrace -> {2}\n", DownloadFileName, e.Message, e.StackTrace));
        }
        catch (IOException e)
        {
            errorCode = 2;
            UnityEngine.Debug.LogError(string.Format("Download file [{0}] failed, caught io exception. Message -> {1}\n, StackTrace -> {2}\n", DownloadFileName, e.Message, e.StackTrace));
        }
        catch (Exception e)
        {
            errorCode = 3;
            UnityEngine.Debug.LogError(string.Format("Download file [{0}] failed, caught exception. Message -> {1}\n, StackTrace -> {2}\n", DownloadFileName, e.Message, e.StackTrace));
        }
        finally
        {
            fs.Close();
        }
    }

    /// <summary>
    /// A HEAD request fetches only the headers. The result is Content-Length, which HttpWebResponse
    /// reports as -1 when the header is absent.
    /// </summary>
    private long _GetLength(string url)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "HEAD";
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            return response.ContentLength;
    }
}
