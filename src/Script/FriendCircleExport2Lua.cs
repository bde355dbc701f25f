/*
 * Exposes the static helpers of AudioRecorder, AudioConverter and AudioRecognizer to Lua as
 * LuaCSFunction callbacks, which Reg registers on a Lua state. Each wrapper gets the
 * ObjectTranslator for the state it is called with, reads its arguments by stack position starting
 * at 1, calls one helper and pushes at most one result. The int it returns is the number of values
 * it left for Lua. Any exception is passed to throwError, so a failure in a helper reaches the Lua
 * caller as an error.
 */
using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    // Voice messages: recording, PCM conversion and speech recognition.
    static class FriendCircleExport2Lua
    {
        /// <summary>
        /// The attribute marks this static method as a callback that native Lua code may call,
        /// which ahead-of-time compiled platforms need for reverse calls.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int StartRecord(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int maxLen;
                // Argument 1 is the maximum length and argument 2 the sampling frequency, both
                // read as ints.
                trans.GetByType(L, 1, out maxLen);
                int frequency;
                trans.GetByType(L, 2, out frequency);
                trans.PushByType(L, AudioRecorder.StartRecord(maxLen, frequency));
                // Returns 1 because exactly one value, the result of AudioRecorder.StartRecord,
                // was pushed.
                return 1;
            }
            catch (Exception e)
            {
                // throwError hands the exception to Lua as an error; the return of 0 after it
                // means no value was pushed.
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int StopRecord(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                // The result of AudioRecorder.StopRecord goes back to Lua as the only return
                // value.
                trans.PushByType(L, AudioRecorder.StopRecord());
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int TerminateRecord(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                AudioRecorder.TerminateRecord();
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
            }
            // Returns 0 on both paths, because TerminateRecord gives Lua no value.
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AudioClipToShorts(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                AudioClip clip;
                trans.GetByType(L, 1, out clip);
                // Turns the clip from argument 1 into short samples through AudioConverter and
                // pushes the array.
                trans.PushByType(L, AudioConverter.AudioClipToShorts(clip));
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ShortsToAudioClip(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                short[] data;
                // Arguments are the samples, the channel count and the frequency, in that order.
                trans.GetByType(L, 1, out data);
                int channels;
                trans.GetByType(L, 2, out channels);
                int fq;
                trans.GetByType(L, 3, out fq);
                trans.PushByType(L, AudioConverter.ShortsToAudioClip(data, channels, fq));
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AudioClipToBytes(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                AudioClip clip;
                trans.GetByType(L, 1, out clip);
                // Pushes the byte form of the clip from argument 1.
                trans.PushByType(L, AudioConverter.AudioClipToBytes(clip));
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BytesToAudioClip(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                byte[] data;
                trans.GetByType(L, 1, out data);
                int channels;
                trans.GetByType(L, 2, out channels);
                int frequency;
                trans.GetByType(L, 3, out frequency);
                bool threedimensional;
                // Argument 4 is read as a bool and argument 5 as a float; all five go to
                // BytesToAudioClip in stack order.
                trans.GetByType(L, 4, out threedimensional);
                float gain;
                trans.GetByType(L, 5, out gain);
                trans.PushByType(L, AudioConverter.BytesToAudioClip(data, channels, frequency, threedimensional, gain));
                return 1;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int RecognizeAudio(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                AudioClip clip;
                trans.GetByType(L, 1, out clip);
                string fq;
                // The second argument is read as a string, not as an int as in the other wrappers.
                trans.GetByType(L, 2, out fq);
                LuaFunction lf;
                trans.GetByType(L, 3, out lf);
                // Recognition gives no return value here; the LuaFunction from argument 3 goes to
                // AudioRecognizer.Recognize, so the result can reach Lua only through it.
                AudioRecognizer.Recognize(clip, fq, lf);
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
            }
            // Returns 0 on both paths, since nothing is pushed.
            return 0;
        }

        /// <summary>
        /// Adds the eight wrappers through LuaStatic.addMember; a new wrapper needs its own line
        /// here.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, StartRecord);
            LuaStatic.addMember(L, StopRecord);
            LuaStatic.addMember(L, TerminateRecord);
            LuaStatic.addMember(L, AudioClipToShorts);
            LuaStatic.addMember(L, ShortsToAudioClip);
            LuaStatic.addMember(L, AudioClipToBytes);
            LuaStatic.addMember(L, BytesToAudioClip);
            LuaStatic.addMember(L, RecognizeAudio);
        }
    }
}
