/**
 *************************************************************
 ** @文件 AudioPlayer.cs
 **
 ** @描述 音频播放类
 *************************************************************
 **/

using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Singleton that owns one AudioSource per AUDIO_TYPE on a single persistent GameObject. It keeps a
/// cache of loaded clips keyed by resource path, plus a separate table of 3D "area" sources
/// attached to callers' GameObjects and keyed by id. The sound switch mutes AudioListener. The
/// music switch blocks only the BGM types.
/// </summary>
public class AudioPlayer
{
    /**
     *************************************************************
     ** @Desc    生成唯一的实例
     *************************************************************
     **/
    public static AudioPlayer Instance()
    {
        // Creation is lazy: the first call builds the GameObject and every typed source, so it
        // needs the Unity main thread like any other Unity object creation.
        if (ms_kAudioPlayer == null)
        {
            ms_kAudioPlayer = new AudioPlayer();
        }
        return ms_kAudioPlayer;
    }
    
    /**
     *************************************************************
     ** @Desc    是否启用音效
     *************************************************************
     **/
    public void EnableSound(bool enabled)
    {
        // The flag starts from PlayerPrefs, so calling this with the stored value does nothing.
        if(m_kSoundEnabled == enabled)
        {
            return;
        }
        
        m_kSoundEnabled = enabled;
        if (enabled)
        {
            AudioListener.volume = 1f;
        }
        else
        {
            // Stops every typed source before muting the listener. Re-enabling only restores the
            // listener volume and restarts nothing.
            for(int i = 0; i < (int)AUDIO_TYPE.AT_MAX; ++i)
            {
                Stop(i);
            }
            AudioListener.volume = 0f;
        }
    }

    /**
     *************************************************************
     ** @Desc    音效关闭与否
     *************************************************************
     **/
    public bool IsSoundEnabled()
    {
        return m_kSoundEnabled;
    }
    
    /**
     *************************************************************
     ** @Desc    是否启用音乐
     *************************************************************
     **/
    public void EnableMusic(bool enabled)
    {
        // While sound is off this check never returns early, so the music flag is always stored.
        // Re-enabling replays whatever clip the scene BGM source still holds. Login and UI BGM are
        // only stopped here, never restarted.
        if(m_kSoundEnabled && m_kMusicEnabled == enabled)
        {
            return;
        }
        
        m_kMusicEnabled = enabled;
        if(enabled)
        {
            Play(AUDIO_TYPE.AT_SCENE_BGM);
        }
        else
        {
            Stop(AUDIO_TYPE.AT_SCENE_BGM);
            Stop(AUDIO_TYPE.AT_LOGIN_BGM);
            Stop(AUDIO_TYPE.AT_UI_BGM);
        }
    }

	/// <summary>
	/// Chooses an overflow source for warrior sounds. TEMP1 is returned if idle, otherwise TEMP2 if
	/// idle, and each busy source checked along the way drops to half volume. When both are busy,
	/// TEMP3 is returned even if it is already playing.
	/// </summary>
	AUDIO_TYPE _findNewSource ()
	{
		AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap [AUDIO_TYPE.AT_WARRIOR_TEMP1];
		if (!sourceInfo._source.isPlaying) {
			return AUDIO_TYPE.AT_WARRIOR_TEMP1;
		}
		sourceInfo._source.volume = 0.5f;

		sourceInfo = m_kAudioSourceInfoMap [AUDIO_TYPE.AT_WARRIOR_TEMP2];
		if (!sourceInfo._source.isPlaying) {
			return AUDIO_TYPE.AT_WARRIOR_TEMP2;
		}
		sourceInfo._source.volume = 0.5f;

		return AUDIO_TYPE.AT_WARRIOR_TEMP3;
	}

    /**
     *************************************************************
     ** @Desc    设置音源公共属性
     *************************************************************
     **/
    void _setAudioSourceCommonProperty(AudioSource source, bool loop, float volume = 1.0f)
    {
        if (source == null) return;

        source.loop         = loop;
        // 3D播放参数
        source.minDistance  = 1000f;
        source.maxDistance  = 20000f;
        source.volume       = volume;
    }

    /**
     *************************************************************
     ** @Desc    播放前准备
     *************************************************************
     **/
    AudioClip _play(AUDIO_TYPE eAudioType, string clipName, bool bLoop, float fVolume = 1.0f)
    {
        // Keys in this map are every integer from 0 to AT_MAX-1, filled by the constructor, so the
        // indexer throws for any other value.
        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[eAudioType];
        // A clip is (re)assigned only when the source has no cache entry, holds a different path,
        // or its cached clip has been unloaded. Otherwise the same clip simply restarts with the
        // new loop and volume settings.
        if(sourceInfo._clipInfo == null 
            || clipName != sourceInfo._clipInfo._clipPath
            || sourceInfo._clipInfo._clip.loadState == AudioDataLoadState.Unloaded)
        {
			// A warrior source that is busy with a clip is not interrupted. It is ducked to 0.5,
			// and the new clip goes to an overflow source by recursing once into _play with that
			// type.
			if (eAudioType == AUDIO_TYPE.AT_WARRIOR_TEMP
				&& sourceInfo._clipInfo != null
				&& sourceInfo._source.isPlaying) {

				sourceInfo._source.volume = 0.5f;
				AUDIO_TYPE targetSourceType = _findNewSource ();
				return _play (targetSourceType, clipName, bLoop, fVolume);
			}

            // The old clip is released before reassignment. If no other source shares it, this
            // goes through Release(path), which stops every user, drops the cache entry and
            // unloads the asset.
            _releaseSourceInfo(sourceInfo);
            AudioClipInfo clipInfo;
            if(!m_kAudioClipInfoMap.TryGetValue(clipName, out clipInfo))
            {
                AudioClip clip = ResourceMgr.LoadAudioClip(clipName);
                // A failed load returns null after the old clip has already been released.
                if (clip == null) return null;
                clipInfo = new AudioClipInfo(clip, clipName);
                m_kAudioClipInfoMap.Add(clipName, clipInfo);
            }
            sourceInfo._source.clip = clipInfo._clip;
            sourceInfo._clipInfo = clipInfo;
        }
        // Loop and volume are applied even when _canPlay blocks playback, so a later Play, Resume
        // or UnPause starts the clip with these settings.
        _setAudioSourceCommonProperty(sourceInfo._source, bLoop, fVolume);
        
        if (_canPlay(eAudioType))
        {
            sourceInfo._source.Play();
        }
        // Returns the assigned clip even when the switches prevented playback.
        return sourceInfo._source.clip;
    }

    /**
     *************************************************************
     ** @Desc    是否允许播放
     *************************************************************
     **/
    bool _canPlay(AUDIO_TYPE eAudioType)
    {
        // 音效总开关控制
        if(!m_kSoundEnabled)
        {
            return false;
        }
        
        // 音乐开关控制
        if(!m_kMusicEnabled)
        {
            // Only the three BGM types are gated by the music switch; every other type follows the
            // sound switch alone.
            if(eAudioType == AUDIO_TYPE.AT_LOGIN_BGM
                || eAudioType == AUDIO_TYPE.AT_SCENE_BGM
                || eAudioType == AUDIO_TYPE.AT_UI_BGM)
            {
                return false;
            }
        }
        
        return true;
    }

    /**
     *************************************************************
     ** @Desc    释放音源
     *************************************************************
     **/
    void _releaseSourceInfo(AudioSourceInfo sourceInfo)
    {
        // Sharing is detected by comparing AudioClip references across all typed sources.
        foreach (AudioSourceInfo other in m_kAudioSourceInfoMap.Values)
        {
            // 别的音源也在用这个音频时，只放开自己
            if (other != sourceInfo && sourceInfo._source.clip != null && other._source.clip == sourceInfo._source.clip)
            {
                sourceInfo._source.Stop();
                sourceInfo._source.clip = null;
                sourceInfo._clipInfo = null;
                return;
            }
        }
        // This source is the sole user of a cached clip, so releasing by path stops and clears
        // every source holding it and unloads the asset.
        if (sourceInfo._clipInfo != null)
        {
            Release(sourceInfo._clipInfo._clipPath);
        }
        else if (sourceInfo._source.clip != null)
        {
            sourceInfo._source.Stop();
            Release(sourceInfo._source.clip.name);
        }
    }

    /**
     *************************************************************
     ** @Desc    初始化区域音频
     *************************************************************
     **/
    public void InitAreaAudio()
    {
        // Only forgets the id-to-source mapping; AudioSource components already added to
        // GameObjects stay in place and keep playing.
        m_kAreaAudioList.Clear();
    }

    /**
     *************************************************************
     ** @Desc    播放区域音频
     *************************************************************
     **/
    public void PlayAreaAudio(GameObject kGo, int id, string clipName, bool loop)
    {
        // 音效总开关控制
        if (!m_kSoundEnabled)
        {
            return;
        }

        if(kGo == null)
        {
            return;
        }

        if (m_kAreaAudioList.ContainsKey(id))
        {
            // 正在播放，无需处理
            if (m_kAreaAudioList[id] != null && m_kAreaAudioList[id].isPlaying)
            {
                return;
            }

            // 如果玩家快速移动，则会出现此情况
            if (m_kAreaAudioList[id] == null)
            {
                m_kAreaAudioList.Remove(id);
            }
        }

        AudioClip clip = ResourceMgr.LoadAudioClip(clipName);
        if(clip == null)
        {
            return;
        }

        // An idle existing source whose clip has the same name is simply replayed, without being
        // rebuilt.
        if (m_kAreaAudioList.ContainsKey(id) && m_kAreaAudioList[id].clip.name == clipName)
        {
            m_kAreaAudioList[id].Play();
            return;
        }

        // Removes every AudioSource on the object, not only ones created here. Destroy takes
        // effect at the end of the frame.
        AudioSource[] sources = kGo.GetComponents<AudioSource>();
        for(int i=0; i<sources.Length; i++)
        {
            GameObject.Destroy(sources[i]);
        }

        m_kAreaAudioList.Remove(id);

        AudioSource source      = kGo.AddComponent<AudioSource>();
        source.clip             = clip;
        source.loop             = loop;
        // The source is fully 3D (spatialBlend 1) with logarithmic rolloff between 2 and 4 units,
        // so it is heard only near kGo.
        source.volume           = 1.5f;
        source.minDistance      = 2f;
        source.maxDistance      = 4f;
        source.rolloffMode      = AudioRolloffMode.Logarithmic;
        source.spatialBlend     = 1f;
        source.playOnAwake      = false;


        m_kAreaAudioList.Add(id, source);
        m_kAreaAudioList[id].Play();
    }

    /**
     *************************************************************
     ** @Desc    关闭区域音频
     *************************************************************
     **/
    public void StopAreaAudio(GameObject kGo, int id)
    {
        if(kGo == null)
        {
            return;
        }

        // kGo is only null-checked; the source is found by id alone.
        if (m_kAreaAudioList.ContainsKey(id) && m_kAreaAudioList[id] != null)
        {
            m_kAreaAudioList[id].Stop();
        }
    }

    /**
     *************************************************************
     ** @Desc    播放声音
     *************************************************************
     **/
    public AudioClip Play(AUDIO_TYPE eAudioType, string clipName, bool bLoop, float fVolume = 1.0f, string defaultAudio = null)
    {
        // All public playback of typed sources goes through _play.
        return _play (eAudioType, clipName, bLoop, fVolume);
    }

    /**
     *************************************************************
     ** @Desc    播放声音
     *************************************************************
     **/
    void Play(AUDIO_TYPE eAudioType)
    {
        // Restarts the clip already assigned without consulting _canPlay; EnableMusic calls it
        // only after the music flag is set.
        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[eAudioType];
        if (sourceInfo._source.clip != null)
        {
            sourceInfo._source.Play();
        }
    }

    /**
     *************************************************************
     ** @Desc    声音是否在播放
     *************************************************************
     **/
    public bool IsPlaying(AUDIO_TYPE eAudioType)
    {
        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[eAudioType];
        if (sourceInfo._source.isPlaying)
        {
            return true;
        }
        return false;
    }

    /**
     *************************************************************
     ** @Desc    停止播放声音
     *************************************************************
     **/
    public void Stop(int iAudioType)
    {
        // The int overload lets EnableSound loop over type indices.
        Stop((AUDIO_TYPE)iAudioType);
    }

    /**
     *************************************************************
     ** @Desc    停止播放声音
     *************************************************************
     **/
    public void Stop(AUDIO_TYPE eAudioType)
    {
        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[eAudioType];

        if (sourceInfo._source == null)
        {
            return;
        }

        if (sourceInfo._source.isPlaying)
        {
            sourceInfo._source.Stop();
        }
    }

    /**
     *************************************************************
     ** @Desc    暂停播放声音
     *************************************************************
     **/
    public void Pause(AUDIO_TYPE eAudioType)
    {
        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[eAudioType];

        if (sourceInfo._source == null)
        {
            return;
        }

        if (sourceInfo._source.isPlaying)
        {
            sourceInfo._source.Pause();
        }
    }

    /**
     *************************************************************
     ** @Desc    暂停后播放声音
     *************************************************************
     **/
    public void UnPause(AUDIO_TYPE eAudioType)
    {
        // UnPause and Resume are both gated by _canPlay, so a muted category stays silent.
        if (!_canPlay(eAudioType))
        {
            return;
        }

        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[eAudioType];
        if(sourceInfo._source.clip != null)
        {
            sourceInfo._source.UnPause();
        }
    }

    /**
     *************************************************************
     ** @Desc    回复播放声音
     *************************************************************
     **/
    public void Resume(AUDIO_TYPE eAudioType)
    {
        if (!_canPlay(eAudioType))
        {
            return;
        }

        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[eAudioType];
        if (sourceInfo._source.clip != null)
        {
            sourceInfo._source.Play();
        }
    }

    /**
     *************************************************************
     ** @Desc    加载资源
     *************************************************************
     **/
    public void Load(string clipName)
    {
        AudioClipInfo clipInfo;
        // Preloads into the cache, so a later _play for the same path skips loading.
        if(m_kAudioClipInfoMap.TryGetValue(clipName, out clipInfo))
        {
            return;
        }
        AudioClip clip = ResourceMgr.LoadAudioClip(clipName);
        if (clip == null) return;
        m_kAudioClipInfoMap.Add(clipName, new AudioClipInfo(clip, clipName));
    }

    /**
     *************************************************************
     ** @Desc    释放指定音源资源
     *************************************************************
     **/
    public void Release(int eAudioType)
    {
        // The int is cast to AUDIO_TYPE; values outside 0 to AT_MAX-1 throw at the indexer before
        // the null check is reached.
        AudioSourceInfo sourceInfo = m_kAudioSourceInfoMap[(AUDIO_TYPE)eAudioType];
        if(sourceInfo == null || sourceInfo._source == null)
        {
            return;
        }
        _releaseSourceInfo(sourceInfo);
    }

    /**
     *************************************************************
     ** @Desc    释放指定音频资源
     *************************************************************
     **/
    public void Release(string clipName)
    {
        AudioClipInfo clipInfo;
        if(!m_kAudioClipInfoMap.TryGetValue(clipName, out clipInfo))
        {
            return;
        }
        if(clipInfo == null)
        {
            return;
        }

        // Every typed source that references this path or clip is cleared before the entry is
        // removed, so none is left pointing at an unloaded asset.
        foreach (AudioSourceInfo sourceInfo in m_kAudioSourceInfoMap.Values)
        {
            if (sourceInfo._clipInfo != null && sourceInfo._clipInfo._clipPath == clipName)
            {
                sourceInfo._clipInfo = null;
            }

            if (sourceInfo._source != null && sourceInfo._source.clip == clipInfo._clip)
            {
                if (sourceInfo._source.isPlaying)
                {
                    sourceInfo._source.Stop();
                }
                sourceInfo._source.clip = null;
                sourceInfo._clipInfo = null;
            }
        }
        m_kAudioClipInfoMap.Remove(clipName);
        // Blanking the path makes any remaining reference to this entry fail the path comparison
        // in _play.
        clipInfo._clipPath = string.Empty;
        Resources.UnloadAsset(clipInfo._clip);
    }

    /**
     *************************************************************
     ** @Desc    临时降低音效
     *************************************************************
     **/
    public void ReduceAudioVolume(AUDIO_TYPE exclude_type, float volume)
    {
        // Sets an absolute volume rather than scaling; the excluded type keeps its current volume.
        foreach (KeyValuePair<AUDIO_TYPE, AudioSourceInfo> data in m_kAudioSourceInfoMap)
        {
            if (data.Key != exclude_type && data.Value._source != null)
            {
                data.Value._source.volume = volume;
            }
        }
    }

    /**
     *************************************************************
     ** @Desc    恢复降低音效
     *************************************************************
     **/
    public void RevertAudioVolume()
    {
        foreach (KeyValuePair<AUDIO_TYPE, AudioSourceInfo> data in m_kAudioSourceInfoMap)
        {
            if (data.Value._source != null)
            {
                // Resets every source to 1, including the excluded type and any volume set by
                // _play or _findNewSource.
                data.Value._source.volume = 1;
            }
        }
    }

    static AudioPlayer ms_kAudioPlayer;                         // 生成唯一的实例
    
    /// <summary>
    /// Clip cache keyed by the resource path passed to ResourceMgr; entries leave it only through
    /// Release(string).
    /// </summary>
    Dictionary<string, AudioClipInfo> m_kAudioClipInfoMap = new Dictionary<string, AudioClipInfo>();
    Dictionary<AUDIO_TYPE, AudioSourceInfo> m_kAudioSourceInfoMap = new Dictionary<AUDIO_TYPE, AudioSourceInfo>();

    /// <summary>
    /// Area sources keyed by the caller's id, kept apart from the typed sources.
    /// </summary>
    Dictionary<int, AudioSource> m_kAreaAudioList = new Dictionary<int, AudioSource>();

    GameObject m_kGo;
    /// <summary>
    /// Both switches default to on when no preference is stored; nothing in this class writes them
    /// back.
    /// </summary>
    bool m_kSoundEnabled = PlayerPrefs.GetInt("PP2_SoundSwitch", 1) != 0;
    bool m_kMusicEnabled = PlayerPrefs.GetInt("PP2_MusicSwitch", 1) != 0;

    /// <summary>
    /// Pairs a loaded clip with the path it is cached under.
    /// </summary>
    class AudioClipInfo
    {
        public AudioClipInfo(AudioClip clip, string path)
        {
            _clip = clip;
            _clipPath = path;
        }
        
        public AudioClip _clip;
        public string _clipPath;
    }

    /// <summary>
    /// The fixed source for one type, plus the cache entry its clip came from. The entry is null
    /// when the clip was not set through _play.
    /// </summary>
    class AudioSourceInfo
    {
        public AudioSourceInfo(AudioSource source)
        {
            _source = source;
        }
        
        public AudioSource      _source;
        public AudioClipInfo    _clipInfo;
    }

    private AudioPlayer()
    {
        m_kGo = new GameObject("AudioPlayer");
        GameObject.DontDestroyOnLoad(m_kGo);
        
        // Each type gets its own AudioSource on one GameObject, which DontDestroyOnLoad keeps
        // alive across scene loads.
        for(int i = 0; i < (int)AUDIO_TYPE.AT_MAX; ++i)
        {
            m_kAudioSourceInfoMap[(AUDIO_TYPE)i] = new AudioSourceInfo(m_kGo.AddComponent<AudioSource>());
        }
    }
}
