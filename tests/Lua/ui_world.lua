-- U15-U18: world positions to UI, screen and cameras, gestures, tweens and the page turn; then
-- the components reached through ComponentExport2Lua (U19, U20, U23, U24, U26, U28, U29).
local T = {}

local function find(path)
    return T.root.transform:Find(path).gameObject
end

local function near(a, b, eps)
    return math.abs(a - b) < (eps or 0.01)
end

function T.load()
    T.root = cs.LoadUIResources("UI/Test/UI_Test_Panel", true)
    T.pages = cs.LoadUIResources("UI/Test/PageView", true)
    find("UICam"):SetActive(false) -- the game's UI camera serves
end

-- True when the UI point lies over the world point on screen.
local function over(uicam, ui, world)
    local a = uicam:WorldToScreenPoint(ui)
    local b = cs.GetMainCamera():WorldToScreenPoint(world)
    return near(a.x, b.x, 0.5) and near(a.y, b.y, 0.5)
end

-- uicam: the game's UI camera
function T.mapped(uicam)
    T.uicam = uicam
    local hero, name = find("Hero"), find("Name")
    assert(cs.SetUIPosFrom3DPos(hero, name, 1, 1e6, 1e6) == true)
    assert(over(uicam, name.transform.position, { x = 0, y = 1, z = 5 }) and name.transform.position.z == 1)
    assert(cs.SetUIPosFrom3DPos(hero, name, 1, 1e-4, 1e6) == false)
    assert(cs.AddSetUIPosFrom3DPos(hero, name, 2, 1e6, 4, 100, 0, 1.5, "Fonts") == true)
    assert(name.transform.parent.name == "Fonts" and name:GetComponent("UIWidget").depth == 4 and not name.activeSelf)
    assert(name.transform.localScale.x == 1.5)

    assert(over(uicam, cs.GetUIPosition(0, 0, 5), { x = 0, y = 0, z = 5 }))
    local vp = cs.WorldToViewportPosition(0, 0, 0)
    assert(near(vp.x, 0.5) and near(vp.y, 0.5) and vp.z > 10, tostring(vp))
    vp = uicam:WorldToViewportPoint(cs.GetClampedUIPosition(0, 0, 0, 0.6, 0.9, 0.6, 0.9))
    assert(near(vp.x, 0.6) and near(vp.y, 0.6), tostring(vp))
    local dx, dz = cs.GetClampedWorldPositionOffset(0, 0, 0, 0.6, 0.9, 0.6, 0.9)
    assert(dx < 0 and dz < 0, dx .. " " .. dz)
    dx, dz = cs.GetClampedWorldPositionOffset(0, 0, 0, 0, 1, 0, 1)
    assert(dx == 0 and dz == 0)

    local w, h = cs.GetScreenSize()
    assert(w == 1136 and h == 640)
    local input = cs.GetInputPosition()
    assert(input.x == 10 and input.y == 20)
    assert(cs.GetMainCamera() == find("MainCam"):GetComponent("Camera"))
    local wild = find("WildCam")
    cs.ActiveWildCamFollowMode(wild:GetComponent("FixedRotCameraCtrl"), 90, { x = 0, y = 5, z = -5 })
    assert(near(wild.transform.eulerAngles.y, 90))
    local events = uicam:GetComponent("UICamera")
    cs.SetEnableUIRendering(false)
    assert(not uicam.enabled and not events.enabled)
    cs.SetEnableUIRendering(true)
    cs.SetUICameraEnable(false)
    assert(uicam.enabled and not events.enabled)
    cs.SetUICameraEnable(true)
    assert(events.enabled)

    T.slides, T.zooms = {}, {}
    cs.AddSlideJudgmentCheck(find("Zoom"), function(dir) T.slides[#T.slides + 1] = dir end, 1, 50, 0.1)
    cs.AddZoomInOutHandler(find("Zoom"):GetComponent("UIAreaMapZoomCheck"), 0, function(zoomIn) T.zooms[#T.zooms + 1] = zoomIn end)

    local tween = find("Tween")
    cs.PlayTweenPosition(tween:GetComponent("TweenPosition"), { x = 90, y = 0, z = 0 }, 0.5)
    cs.PlayTweenScale(tween:GetComponent("TweenScale"), { x = 2, y = 2, z = 2 }, 0)
    assert(tween.transform.localScale.x == 2 and tween.transform.localPosition.x == 0)
    local tex = find("Widgets/Tex"):GetComponent("UITexture")
    cs.SetUIMainTexture(tex, "UI/Test/Tex")
    cs.TurnNewspaper(find("Paper"), true, tex.mainTexture)
    assert(find("Paper"):GetComponent("MeshRenderer").sharedMaterial.mainTexture == tex.mainTexture)
    assert(find("Paper"):GetComponent("Animator"):GetCurrentAnimatorStateInfo(0):IsName("pageturnforward"))
    cs.TurnNewspaper(find("Paper"), false, tex.mainTexture)
    assert(find("Paper"):GetComponent("Animator"):GetCurrentAnimatorStateInfo(0):IsName("PageTurnBack"))

    T.keyboard = cs.CreateInputViewAdaptMobileKeyBoard(find("Check"), find("Input"):GetComponent("UIInput"))
    T.keyboard._adaptPanelRt = find("Tip").transform
end

-- a frame later (the tween half way): the component exports
function T.components()
    local x = find("Tween").transform.localPosition.x
    assert(x > 0 and x < 90, x)
    cs.SetUIInputSelect(find("Input"), true)

    cs.SetItemToolTipData(find("Tip"))
    local h = find("Tip/R0/Lab"):GetComponent("UILabel").height
    assert(find("Tip/R0").activeSelf and not find("Tip/R1").activeSelf)
    assert(find("Tip/R0/Line").transform.localPosition.y == -h - 5)
    assert(find("Tip/Bg"):GetComponent("UITexture").height == 270 + h and find("Tip/Bg2"):GetComponent("UITexture").height == 270 + h)

    local mark = find("Check/Mark")
    cs.SetCheckboxCheck(find("Check"), false)
    assert(not mark.activeSelf)
    find("Check"):SendMessage("OnClick")
    assert(mark.activeSelf)

    cs.SetDragPanelValidCount(find("DragPanel/Cells"), 2)

    cs.ShowAtlasTypography(find("Typo"), "a||b|", 1, 0, 0)
    local s0, s1 = find("Typo/S0"):GetComponent("UISprite"), find("Typo/S1"):GetComponent("UISprite")
    assert(s0.spriteName == "a" and s1.spriteName == "b" and not find("Typo/S2").activeSelf)
    assert(s0.color.r == 1 and s0.color.g == 0 and s1.transform.localPosition.x == 0 and s0.transform.localPosition.x == -s0.width)

    cs.SetColorWrapperColor(find("Wrapper"), { r = 0, g = 1, b = 0, a = 1 })

    T.filled = {}
    local view = T.pages.transform:Find("View").gameObject
    cs.SetPageViewCount(view, 3, function(page, i) T.filled[#T.filled + 1] = i end)
    assert(#T.filled == 3 and T.filled[3] == 2 and view.transform:Find("2").gameObject.activeSelf)
end

-- frames later: the plate followed the hero, the tween ended, the keyboard lifted the panel
function T.followed()
    local name = find("Fonts/Name")
    assert(name.activeSelf and over(T.uicam, name.transform.position, { x = 0, y = 2, z = 5 }))
    assert(find("Tween").transform.localPosition.x == 90)
    assert(near(find("WildCam").transform.position.y, 5) and near(find("WildCam").transform.position.z, find("Hero").transform.position.z - 5))
    assert(find("Tip").transform.localPosition.y == 200, tostring(find("Tip").transform.localPosition))
    cs.SetUIInputSelect(find("Input"), false)
    assert(find("Tip").transform.localPosition.y == 0)
    assert(not find("DragPanel/Cells/C2").activeSelf and find("DragPanel/Cells/C1").activeSelf)
    assert(find("Wrapper"):GetComponent("UIWidget").color.r == 0)
    find("Hero"):GetComponent("UINameManage").enabled = false
    assert(not name.activeSelf)
end

-- after a swipe right and a pinch
function T.gestures()
    assert(#T.slides == 1 and T.slides[1] == 2, #T.slides)
    assert(#T.zooms >= 1 and T.zooms[1] == true)
end

return T
