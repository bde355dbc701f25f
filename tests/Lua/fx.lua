-- E1-E24: the effect, capture and quality exports on objects the C# tests hand over.
local T = {}

-- E1: emitters start and stop, scale, delay and lifetime.
function T.particles(go, fx)
    cs.StartParticleEmitters(go)
    cs.SetParticleEmittionsActive(go, false)
    cs.AddParticleScale(fx, 2, true)
    cs.SetParticleStartDelay(fx, 0.5)
    cs.SetParticleLifetime(fx, 3)
end

-- E5: a texture into material slot 1 by property name, materials and textures by path.
function T.materials(go)
    cs.SetMaterialTexture(go, 1, "Effect/Test/tex", 0, "_DetailTex")
    cs.SetMaterialTexture(go, 0, "Effect/Test/tex")
    cs.SetMaterialTexture(go, 2, "Effect/Test/tex")
    assert(cs.LoadMaterial("Effect/Test/mtl", true).shader.name == "Unlit/Texture")
    assert(cs.LoadMaterial("Effect/Test/none") == nil)
    assert(cs.LoadTexture("Effect/Test/tex").width == 2)
    assert(cs.LoadTexture("Effect/Test/none") == nil)
end

-- E6, E7: blob and planar shadows.
function T.shadows(go, quality)
    cs.AddFakeShadow(go, 0.5, 1, quality)
    cs.CreatePlanarShadowManager(0, -1, 1)
    cs.CreatePlanarShadowManager(1, -1, 0)
    cs.AddPlanarShadow(go, 0.1, { r = 0, g = 0, b = 0, a = 0.4 }, 3)
end

function T.remove_planar(go)
    cs.RemovePlanarShadow(go)
end

-- E8: overlay, fade switch and screen fades.
function T.screen(step)
    if step == 1 then
        cs.SetMainCameraOverlay(true)
        cs.ShowScreenOverlay(0.8)
        cs.SetCameraFadeIn(true)
        assert(cs.AddFadeEffect(0.5, 0, 1, 0) == true)
        assert(cs.AddFadeEffect(0.5, 1, 0, 0) == false)
    else
        assert(cs.AddFadeEffect(0.5, 1, 0, 0) == true)
        cs.SetRadicalBlurCenter(5)
    end
end

-- E9: a breathing UITexture (SINGLE fades in).
function T.respire(tex, mat)
    local r = cs.AddRespireMaterial(tex, 5, mat, 2)
    assert(r.type == 2)
end

-- E10: the ground click marker.
function T.click()
    local e = cs.CreateClickEffect("Effect/City/Fx_Basis_GroundTouch")
    e:ShowPickEffect(1, 2, 3)
    e:SetScale(2)
end

-- E11: fog, ambient light and the scene's material tier.
function T.scene()
    cs.SetFogDistance(10, 50)
    cs.SetFog(true)
    cs.SetAmbientLight(255, 51, 0)
    cs.SwitchSceneMaterial(1)
end

-- E19: a region and the whole screen, kept by key and saved as PNGs.
function T.capture(cam, plane)
    T.captured = {}
    systems.system_misc.capture_camera_success = function(key, path)
        T.captured[key] = path
    end
    cs.InitCaptureCamera(cam)
    cs.CaptureCamera(plane, 40, 20, "region", -1, "region.png")
    cs.CaptureFullScreen("full", -1, "full.png")
    assert(cs.GetCaptureTexture("region") == nil)
end

function T.captured_texture(key)
    return cs.GetCaptureTexture(key), T.captured[key]
end

-- E21, E23, E24: quality, device information, sleep and frame rate.
function T.quality()
    cs.SetQualityLevel(3)
    assert(cs.GetCurrentQualityLevel() == 3)
    cs.SetResolution()
    cs.SetQualitySetterLevel(2)
    cs.SetProjectQualitySettingLevel(1)
end

function T.device()
    assert(cs.GetSystemInfoStr():find("\nScreen Height: ") ~= nil)
    cs.SetSleepTimeOut(30)
    assert(cs.GetSleepTimeOut() == 30)
    cs.SetTargetFramerate(45)
    local mem, cpus, mhz, sys = cs.GetMainSystemInfo()
    return cs.GetGPUName(), mem, cpus, mhz, sys, cs.GetPlatform()
end

-- E4: the effect helper's event.
function T.watch_fx()
    T.fx_events = {}
    event_handlers[1] = function(index)
        T.fx_events[#T.fx_events + 1] = index
    end
end

function T.fx_events_seen()
    return #T.fx_events, T.fx_events[1]
end

return T
