/*
 * Converts between Unity AudioClips and raw sample arrays, either signed 16-bit shorts or 8-bit
 * unsigned bytes, in both directions. Reading uses GetData and writing uses SetData, and both work
 * on interleaved floats. Each array therefore holds samples times channels values, and the caller
 * must pass the channel count back in when rebuilding a clip.
 */
using UnityEngine;

public class AudioConverter
{
    public static short[] AudioClipToShorts(AudioClip clip)
    {
        float[] data = new float[clip.samples * clip.channels];

        clip.GetData(data, 0);

        short[] samples = new short[data.Length];

        for (int i = 0; i < data.Length; ++i)
        {
            float fval = data[i];

            // Scaling by 32767 maps full-scale 1.0 to 32767. A sample of -0.5 gives -16383.5,
            // which the cast below truncates toward zero to -16383.
            fval = fval * 32767f; // convert to short

            samples[i] = (short)fval;
        }

        return samples;
    }

    public static AudioClip ShortsToAudioClip(short[] data, int channels, int fq)
    {
        float[] fdata = new float[data.Length];

        for (int i = 0; i < fdata.Length; ++i)
        {
            int ival = data[i];

            fdata[i] = ((float)ival) / 32767f;
        }

        // The length passed here is frames per channel. For example, 2000 interleaved shorts with
        // 2 channels make a 1000-frame clip.
        AudioClip clip = AudioClip.Create("tmp", data.Length / channels, channels, fq, false);

        // To prevent the 'buffer to small' error
        clip.SetData(fdata, 0);

        return clip;
    }

    // audio sample convert to 8-bit unsigned integer
    public static byte[] AudioClipToBytes( AudioClip clip )
    {
        float[] data = new float[clip.samples * clip.channels];

        clip.GetData(data, 0);

        byte[] bytes = new byte[clip.samples * clip.channels];

        for (int i = 0; i < data.Length; i++)
        {
            float fval = data[i];

            // Example: 0.5 scales to 64 after rounding, then becomes 191 after the 127 offset.
            // -1.0 gives -128 + 127 = -1, which the check below clamps to 0.
            fval = fval * 128f;

            int val = Mathf.RoundToInt(fval);

            val += 127;

            if (val < 0)
            {
                val = 0;
            }

            if (val > 255)
            {
                val = 255;
            }

            bytes[i] = (byte)val;
        }

        return bytes;
    }

    public static AudioClip BytesToAudioClip( byte[] data, int channels, int frequency, bool threedimensional, float gain )
    {
        float[] samples = new float[data.Length];

        for (int i = 0; i < samples.Length; i++)
        {
            int val = data[i];

            // Reverses the 127 offset from AudioClipToBytes: byte 191 becomes 64, which divides to
            // 0.5 before gain is applied.
            val -= 127;

            samples[i] = ((float)val) / 128f * gain;
        }

        AudioClip clip = AudioClip.Create("clip", data.Length / channels, channels, frequency, threedimensional, false);

        clip.SetData(samples, 0);

        return clip;
    }
}
