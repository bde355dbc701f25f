/*
 * Static wrapper around Unity's default microphone. StartRecord checks permission, authorization,
 * device presence and idle state, then records into a fixed-length clip. StopRecord trims that
 * clip to the captured length as a mono clip, and TerminateRecord stops without returning audio.
 * The static clip and fq fields carry state from StartRecord to StopRecord.
 */
using UnityEngine;
using LuaInterface;

public class AudioRecorder
{
    public enum ERecordFrequency
    {
        High = 44100,
        Mid  = 16000,
        Low  = 8000,
    }

    private static AudioClip clip;
    private static int       fq = (int)ERecordFrequency.Low;

    // maxLen   录音时长（最大值）      单位：sec
    // frequency录音频率（8k ， 16k）   单位：hz
    public static bool StartRecord(int maxLen, int frequency)
    {
        // some sdk channels need request RECORD_AUDIO permission
        if (Singleton<SdkInterface>.Instance().Data.ChannelType > SdkSource.FL_Android_Max &&
            !Platform.RequestPermission(Platform.PERMISSION_RECORD_AUDIO))
        {
            return false;
        }

        if (!Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            log("has no authorization");

            // The request is asynchronous, so this call returns false and the caller must try
            // again later.
            Application.RequestUserAuthorization(UserAuthorization.Microphone);

            return false;
        }

        if (Microphone.devices.Length < 1)
        {
            log("has no device");

            return false;
        }

        if (Microphone.IsRecording(null))
        {
            log("device is recording...");

            return false;
        }

        fq = frequency;

        // With looping off, recording stops at maxLen seconds. For example, 10 s at 8000 Hz gives
        // an 80000-sample clip.
        clip = Microphone.Start(null, false, maxLen, fq);

        log("startRecord...");

        return true;
    }

    // 返回：audio clip
    public static AudioClip StopRecord()
    {
        log("stop record...");

        if (Microphone.IsRecording(null))
        {
            // The position is read before End. For example, 3 s at 16000 Hz gives 48000 samples,
            // copied into a new single-channel clip at fq.
            int pos = Microphone.GetPosition(null);

            Microphone.End(null);

            float[] newData = new float[pos];

            if (newData.Length <= 0)
            {
                Debug.LogError (string.Format("StopRecord data.Length[{0}] is invalid", newData.Length));

                return null;
            }

            clip.GetData(newData, 0);

            AudioClip newClip = AudioClip.Create("tmp", newData.Length, 1, fq, false);

            newClip.SetData(newData, 0);

            if (newClip == null)
            {
                Debug.LogError("................ tmp clip is null!!!");
            }
            else
            {
                Debug.Log("tmp.length = " + newClip.length);
            }

            return newClip;
        }

        // If recording already stopped, for example when maxLen was reached, the whole clip is
        // returned. It is null if StartRecord never succeeded.
        if (clip == null)
        {
            Debug.LogError("............... clip is null!!!");
        }
        else
        {
            Debug.Log("clip.length = " + clip.length);
        }

        return clip;
    }

    public static void TerminateRecord()
    {
        log("terminate record...");

        if (Microphone.IsRecording(null))
        {
            Microphone.End(null);
        }
    }

    private static void log(string str)
    {
        Debug.Log("[ AudioRecorder ]:   " + str);
    }
}
