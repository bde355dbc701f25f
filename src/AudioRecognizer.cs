/*
 * Turns a recorded AudioClip into 16-bit mono PCM bytes and sends them for speech recognition.
 * Recognize converts the clip and hands the bytes to Platform. The coroutine recognizeAudio drives
 * a native recognizer directly: it logs in, opens one session, writes all audio, polls for results
 * and closes the session. It reports progress to a Lua callback as "error|…", "msg|…" and "over"
 * strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

public class AudioRecognizer
{
    /// <summary>
    /// Native library name shared by every DllImport below.
    /// </summary>
    const string IFLYDLL = "msc_x64";

    // arguments[0]    is usr
    // arguments[1]    is pwd
    // arguments[2]    is params
    [DllImport (IFLYDLL, EntryPoint = "MSPLogin", CallingConvention = CallingConvention.Cdecl)]
    public static extern int MSPLogin	(string usr, string pwd, string param);


    [DllImport (IFLYDLL, EntryPoint = "MSPLogout", CallingConvention = CallingConvention.Cdecl)]
    public static extern int MSPLogout	();


    // arguments[0]     is grammarList
    // arguments[1]     is params
    // arguments[2]     is errorCode
    // return           is sessionID
    [DllImport (IFLYDLL, EntryPoint = "QISRSessionBegin", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr QISRSessionBegin	(string grammarList, string param, ref int errorCode);


    // arguments[0]     is sessionID
    // arguments[1]     is waveData
    // arguments[2]     is waveLen
    // arguments[3]     is audioStatus
    // arguments[4]     is epStatus
    // arguments[5]     is recogStatus
    // return           is errorCode
    [DllImport (IFLYDLL, EntryPoint = "QISRAudioWrite", CallingConvention = CallingConvention.Cdecl)]
    public static extern int QISRAudioWrite	(IntPtr sessionID, byte[] waveData, uint waveLen, int audioStatus, ref int epStatus, ref int recogStatus);


    // arguments[0]     is sessionID
    // arguments[1]     is rsltStatus
    // arguments[2]     is waitTime
    // arguments[3]     is errorCode
    // return           is result string
    [DllImport (IFLYDLL, EntryPoint = "QISRGetResult", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr QISRGetResult	(IntPtr sessionID, ref int rsltStatus, int waitTime, ref int errorCode);


    // arguments[0]     is sessionID
    // arguments[1]     is hints
    // return           is errorCode
    [DllImport (IFLYDLL, EntryPoint = "QISRSessionEnd", CallingConvention = CallingConvention.Cdecl)]
    public static extern int QISRSessionEnd		(IntPtr sessionID, string hints);


    private static bool login()
    {
        int errCode = MSPLogin(null, null, "appid=YOUR_APP_ID");

        // Any return code other than MSP_SUCCESS is logged and treated as failure.
        if (errCode != (int)ErrorCode.MSP_SUCCESS)
        {
            Debug.LogError("MSPLogin failed!!!  rtn = " + errCode);

            return false;
        }

        return true;
    }

    private static void logout()
    {
        int errCode = MSPLogout();

        if (errCode != (int)ErrorCode.MSP_SUCCESS)
        {
            Debug.LogError("MSPLogout errCode = " + errCode);
        }
    }

    // 解析json字符串为显示字符串
    private static string jsonToString(string json)
    {
        string retStr = string.Empty;

        // Walks the result JSON. For each entry of "ws" it takes the first candidate of "cw" and
        // appends its "w" text. For example, two entries with "w" values "a" and "b" give "ab",
        // and a result without "ws" gives an empty string.
        Hashtable h = MiniJSON.jsonDecode(json) as Hashtable;

        if (h.ContainsKey("ws"))
        {
            ArrayList ws = h["ws"] as ArrayList;

            foreach (object obj in ws)
            {
                Hashtable hIn = obj as Hashtable;

                if (hIn.ContainsKey("cw"))
                {
                    ArrayList cw   = hIn["cw"]  as ArrayList;
                    Hashtable hCw  = cw[0]      as Hashtable;

                    retStr += hCw["w"] as string;
                }
            }
        }

        return retStr;
    }

    private static void callLua(LuaInterface.LuaFunction lf, string str)
    {
        if (lf != null)
        {
            // The callback receives a single string argument; a null callback is skipped.
            lf.Call(new object[] { str });
        }
    }

    // 语音听写
    private static IEnumerator recognizeAudio(byte[] data, string fq, LuaInterface.LuaFunction lf)
    {
        // Login and session failures report "error|…" and stop. Every later path ends with "over".
        if (!login())
        {
            callLua(lf, "error|login fail");

            yield break;
        }

        int errorCode = 0;

        // The sample rate is inserted exactly as the caller's string.
        string session_param = string.Format("sub = iat, domain = iat, language = zh_cn, accent = mandarin, sample_rate = {0}", fq);

        IntPtr sessionId = QISRSessionBegin(null, session_param, ref errorCode);

        if (errorCode != (int)ErrorCode.MSP_SUCCESS)
        {
            Debug.LogError ("QISRSessionBegin failed!!!  errorCode = " + errorCode);

            logout();

            callLua(lf, "error|session begin fail");

            yield break;
        }

        int epStatus    = (int)EpStatus.MSP_EP_LOOKING_FOR_SPEECH;
        int recogStatus = (int)RecogStatus.MSP_REC_STATUS_SUCCESS;

        // The whole buffer is written in one call flagged as the last sample, so no further writes
        // follow.
        errorCode = QISRAudioWrite (sessionId, data, (uint)data.Length, (int)AudioStatus.MSP_AUDIO_SAMPLE_LAST, ref epStatus, ref recogStatus);
        if (errorCode != (int)ErrorCode.MSP_SUCCESS)
        {
            Debug.LogError ("QISRAudioWrite errCode = " + errorCode);
        }
        else
        {
            int rsltStatus = 0;

            // Polls with wait time 0 once per second until the status becomes 5 or 1 or an error
            // occurs. Each non-null result is forwarded as "msg|" plus its decoded text.
            while (rsltStatus != 5 && rsltStatus != 1)
            {
                IntPtr rst = QISRGetResult (sessionId, ref rsltStatus, 0, ref errorCode);

                if (errorCode != (int)ErrorCode.MSP_SUCCESS)
                {
                    Debug.LogError ("QISRGetResult errCode = " + errorCode);

                    break;
                }

                string resultStr = Marshal.PtrToStringAnsi (rst);

                if (resultStr != null)
                {
                    Debug.Log (resultStr);

                    callLua(lf, "msg|" + jsonToString(resultStr));
                }

                yield return new WaitForSeconds (1f);
            }
        }

        // The session is ended and logout runs after write or poll errors as well, before "over"
        // is sent.
        QISRSessionEnd (sessionId, System.String.Empty);

        logout();

        callLua(lf, "over");

        co = null;
    }

    private static byte[] convertToBytes(AudioClip clip)
    {
        float[] data = new float[clip.samples * clip.channels];

        clip.GetData(data, 0);

        // Only the first channel of each frame is kept, at two bytes per frame. For example, a
        // stereo clip of 1000 frames reads float indices 0, 2, …, 1998 and yields 2000 bytes.
        short[] samples = new short[clip.samples];

        byte[] bytes = new byte[clip.samples * 2];

        int rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            samples[i] = (short)(data[i * clip.channels] * rescaleFactor); // first channel only: mono

            byte[] byteArr = new byte[2];

            // BitConverter produces bytes in the machine's byte order.
            byteArr = BitConverter.GetBytes(samples[i]);

            byteArr.CopyTo(bytes, i * 2);
        }

        return bytes;
    }

    public static void Recognize( AudioClip clip, string fq, LuaInterface.LuaFunction lf )
    {
        byte[] data = convertToBytes (clip);

        // Recognition runs through Platform, which takes the same arguments as recognizeAudio.
        Platform.NativeOSRecognizeAudio(data, fq, lf);
    }

    static UnityEngine.Coroutine co = null;
}
