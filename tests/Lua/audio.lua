-- A1-A6, A8, A9: sound channels, area audio, the switches, voice recording and recognition.
local T = {}

function T.play()
    cs.PlaySound(0, "Audio/bgm", true)
    cs.PlaySound(3, "Audio/a", false)
    cs.PlaySound(3, "Audio/b", false)
    cs.PauseSound(0)
end

function T.control()
    cs.UnPauseSound(0)
    cs.StopSound(3)
    cs.ResumeSound(3)
    cs.LoadSound("Audio/c")
    cs.ReleaseSound("Audio/b")
    cs.ReduceAudioVolume(0, 0.2)
end

function T.area(go)
    cs.RevertAudioVolume()
    cs.InitAreaAudio()
    cs.PlayAreaAudio(go, 7, "Audio/river", true)
end

function T.area_stop(go)
    cs.StopAreaAudio(go, 7)
end

-- The settings screen: each switch is stored and applied.
function T.switch(name, on)
    cs.SetLocalInfoBool(name == "sound" and "PP2_SoundSwitch" or "PP2_MusicSwitch", on)
    if name == "sound" then
        cs.EnableSound(on)
    else
        cs.EnableMusic(on)
    end
end

function T.replay()
    cs.PlaySound(0, "Audio/bgm", true)
    cs.PlaySound(3, "Audio/a", false)
end

-- A voice message: record, convert both ways, recognise.
function T.record(seconds, fq)
    return cs.StartRecord(seconds, fq)
end

function T.stop(fq)
    local clip = cs.StopRecord()
    local shorts = cs.AudioClipToShorts(clip)
    local bytes = cs.AudioClipToBytes(clip)
    T.answers = {}
    cs.RecognizeAudio(clip, tostring(fq), function(text)
        T.answers[#T.answers + 1] = text
    end)
    return clip, cs.ShortsToAudioClip(shorts, 1, fq), #bytes, cs.BytesToAudioClip(bytes, 1, fq, false, 1)
end

function T.recognized()
    return #T.answers, T.answers[1]
end

return T
