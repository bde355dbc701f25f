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
    end
end

return T
