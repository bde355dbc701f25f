/*
 * Checks the game's audio player from Lua scripts and from C#: channel playback and volume, sound
 * and music switches, positioned area sounds, button click sounds, and microphone recording with
 * conversion and recognition. Each test runs a named function of the audio Lua module through
 * FxEnv.Lua. It then reads the AudioSource components on the AudioPlayer object, so the assertions
 * index channels by component order. The last check of the first test relies on the music switch
 * still holding after the player is dropped and built again.
 */
using System;
using UnityEngine;
using Xunit;

// Audio: channels, sound exports, click sounds, voice recording and recognition (issue 11, A1-A9).
public class AudioTests : TestEnv
{
    public AudioTests()
    {
        // Runs before every test method, because xUnit builds a new instance of the class for each
        // test.
        FxEnv.Start();
    }

    static AudioSource[] Channels()
    {
        // Channels are read back in component order; the tests index this array by AUDIO_TYPE
        // value and expect its length to equal AT_MAX.
        return GameObject.Find("AudioPlayer").GetComponents<AudioSource>();
    }

    [Fact]
    public void A1_A6_ChannelsThroughLua()
    {
        FxEnv.Lua("audio", "play");
        AudioSource[] ch = Channels();
        // There is one AudioSource per AUDIO_TYPE below AT_MAX. After the play function, channel 0
        // holds the looping bgm clip but is stopped, while channels 3 and 4 play clips a and b.
        Assert.Equal((int)AUDIO_TYPE.AT_MAX, ch.Length);
        Assert.Equal("bgm", ch[0].clip.name);
        Assert.False(ch[0].isPlaying);
        Assert.True(ch[0].loop);
        Assert.True(ch[3].isPlaying && ch[4].isPlaying);
        Assert.Equal("a", ch[3].clip.name);
        Assert.Equal("b", ch[4].clip.name);
        Assert.Equal(0.5f, ch[3].volume);

        // The clip is kept in a local before control runs so its load state can still be read
        // after channel 4 lets go of it: stopping that channel clears its clip and unloads the
        // data.
        AudioClip b = ch[4].clip;
        FxEnv.Lua("audio", "control");
        Assert.True(ch[0].isPlaying && ch[3].isPlaying);
        Assert.False(ch[4].isPlaying);
        Assert.Null(ch[4].clip);
        Assert.Equal(AudioDataLoadState.Unloaded, b.loadState);
        Assert.Equal(1f, ch[0].volume);
        Assert.Equal(0.2f, ch[3].volume);

        // The area sound is attached to the given object as a fully 3D looping source
        // (spatialBlend 1) audible up to 4 units, and the area call also resets every channel's
        // volume to 1.
        GameObject river = new GameObject("River");
        FxEnv.Lua("audio", "area", river);
        Assert.All(ch, s => Assert.Equal(1f, s.volume));
        AudioSource area = river.GetComponent<AudioSource>();
        Assert.True(area.isPlaying && area.loop);
        Assert.Equal(1f, area.spatialBlend);
        Assert.Equal(4f, area.maxDistance);
        FxEnv.Lua("audio", "area_stop", river);
        Assert.False(area.isPlaying);

        // With sound off, the listener volume is 0 and replay starts nothing; switching it back on
        // restores volume 1 and lets replay restart channels 0 and 3. The music switch affects
        // channel 0 but leaves channel 3 playing.
        FxEnv.Lua("audio", "switch", "sound", false);
        Assert.Equal(0f, AudioListener.volume);
        Assert.All(ch, s => Assert.False(s.isPlaying));
        FxEnv.Lua("audio", "replay");
        Assert.All(ch, s => Assert.False(s.isPlaying));
        FxEnv.Lua("audio", "switch", "sound", true);
        Assert.Equal(1f, AudioListener.volume);
        FxEnv.Lua("audio", "replay");
        Assert.True(ch[0].isPlaying && ch[3].isPlaying);
        FxEnv.Lua("audio", "switch", "music", false);
        Assert.False(ch[0].isPlaying);
        Assert.True(ch[3].isPlaying);
        FxEnv.Lua("audio", "switch", "music", true);
        Assert.True(ch[0].isPlaying);

        // A new start reads the stored switches.
        FxEnv.Lua("audio", "switch", "music", false);
        // Dropping the player makes the next replay build a fresh one, which must read the stored
        // music switch: scene music stays off while the warrior channel plays.
        FxEnv.ForgetAudioPlayer();
        FxEnv.Lua("audio", "replay");
        Assert.False(AudioPlayer.Instance().IsPlaying(AUDIO_TYPE.AT_SCENE_BGM));
        Assert.True(AudioPlayer.Instance().IsPlaying(AUDIO_TYPE.AT_WARRIOR_TEMP));
    }

    // A1/A3: a channel that leaves a clip another channel plays keeps that one playing; a clip that fails to load is not kept.
    [Fact]
    public void A1_A3_SharedClipAndFailedLoad()
    {
        FxEnv.Lua("audio", "play");
        // Channel 2 first takes clip a, which channel 3 is playing, and then moves to c; because
        // channel 3 still uses a, that clip must stay loaded and playing.
        LuaEnv.Run("cs.PlaySound(2, 'Audio/a', true) cs.PlaySound(2, 'Audio/c', true)");
        AudioSource[] ch = Channels();
        Assert.True(ch[3].isPlaying);
        Assert.Equal(AudioDataLoadState.Loaded, ch[3].clip.loadState);
        Assert.Equal("c", ch[2].clip.name);

        // A path that loads nothing is tried twice, and channel 1 must still have no clip, so the
        // repeat cannot pick up a cached failed load.
        LuaEnv.Run("cs.LoadSound('') cs.PlaySound(1, '', false) cs.PlaySound(1, '', false)");
        Assert.Null(ch[1].clip);
    }

    [Fact]
    public void A7_ClickPlaysOnNguiClick()
    {
        // The player instance is created first so the click has a channel to play on.
        AudioPlayer.Instance();
        GameObject button = new GameObject("Button");
        UIClickAction click = button.AddComponent<UIClickAction>();
        click.Audio = Resources.Load<AudioClip>("Audio/click");
        click.Volume = 0.6f;
        // One engine frame runs before any check, so whatever the new component does on its first
        // frame has already happened.
        EngineLoop.Frame();
        AudioSource[] ch = Channels();
        // The click uses the last channel, which must be idle before the NGUI OnClick notification
        // and then play the button's clip at its volume.
        AudioSource source = ch[ch.Length - 1];
        Assert.False(source.isPlaying);
        UICamera.Notify(button, "OnClick", null);
        Assert.True(source.isPlaying);
        Assert.Same(click.Audio, source.clip);
        Assert.Equal(0.6f, source.volume);
    }

    [Fact]
    public void A8_A9_VoiceMessageRecordedConvertedRecognized()
    {
        BootGame();
        // Only the second of three calls reports true: the first returns false, and a repeat while
        // recording also returns false.
        Assert.Equal(false, FxEnv.Lua("audio", "record", 5, 8000)[0]);
        Assert.Equal(true, FxEnv.Lua("audio", "record", 5, 8000)[0]);
        Assert.Equal(false, FxEnv.Lua("audio", "record", 5, 8000)[0]);
        // Fifteen frames of recording, at the 30 frames a second that the battle tests count by,
        // make 0.5 s; at 8000 Hz that gives the 4000 samples checked below.
        EngineLoop.Run(15);
        object[] r = FxEnv.Lua("audio", "stop", 8000);
        // r[0], r[1] and r[3] are the clips the test names clip, fromShorts and fromBytes, and
        // r[2] is the sample count.
        AudioClip clip = (AudioClip)r[0], fromShorts = (AudioClip)r[1], fromBytes = (AudioClip)r[3];
        Assert.False(Microphone.IsRecording(null));
        Assert.Equal("tmp", clip.name);
        Assert.Equal(4000, clip.samples);
        Assert.Equal(8000, clip.frequency);
        Assert.Equal(4000.0, r[2]);
        float[] data = new float[4000], shorts = new float[4000], bytes = new float[4000];
        clip.GetData(data, 0);
        fromShorts.GetData(shorts, 0);
        fromBytes.GetData(bytes, 0);
        float peak = 0;
        for (int i = 0; i < data.Length; i++)
        {
            peak = Mathf.Max(peak, Mathf.Abs(data[i]));
            // Each copy must match the original within one quantisation step: 1/32767 for the
            // shorts copy, and half of 1/128 plus a small float margin for the bytes copy.
            Assert.True(Mathf.Abs(data[i] - shorts[i]) <= 1f / 32767);
            Assert.True(Mathf.Abs(data[i] - bytes[i]) <= 0.5f / 128 + 1e-6f);
        }
        // A peak above 0.01 shows the recording holds signal rather than silence.
        Assert.True(peak > 0.01f);
        EngineLoop.Frame();
        Assert.Equal(new object[] { 1.0, "" }, FxEnv.Lua("audio", "recognized"));
    }
}
