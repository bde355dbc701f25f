-- U4-U14: inputs, bars and sliders, panels and anchors, widget size, colour, alpha and grey
-- state, label styling, textures and sprites, grids, created objects and custom widgets.
local T = { calls = {} }

local function find(path)
    return T.root.transform:Find(path).gameObject
end

local function near(a, b)
    return math.abs(a - b) < 0.01
end

local function log(...)
    T.calls[#T.calls + 1] = table.concat({ ... }, ",")
end

function T.load()
    T.root = cs.LoadUIResources("UI/Test/UI_Test_Panel", true)
end

function T.inputs()
    local input = find("Input")
    cs.AddUIInputDelegate(input, function(a, b) log("change", a, b) end, "a", 2)
    cs.AddUIInputSubmitDelegate(input, function(a) log("submit", a) end, "s")
    local ui = input:GetComponent("UIInput")
    ui.value = "hi"
    ui:Submit()
    assert(T.calls[1] == "change,a,2" and T.calls[#T.calls] == "submit,s")
    cs.SetUIInputSelectAllTextOnFocus(input, false)
    cs.SetUIInputSelect(input, true)
    assert(ui.isSelected and not ui.selectAllTextOnFocus)
    cs.SetUIInputSelect(input, false)
    assert(not ui.isSelected)

    T.calls = {}
    cs.AddChange(find("Bar"), function(v) log("bar", v) end, 7)
    cs.SetProgressValue(find("Bar"), 0.25)
    assert(T.calls[1] == "bar,7" and near(find("Bar"):GetComponent("UIProgressBar").value, 0.25))
    cs.AddUISliderOnChanged(find("Slider"), function(v) log("slider", v) end)
    find("Slider"):GetComponent("UISlider").value = 0.5
    assert(T.calls[2] == "slider,0.5", T.calls[2])
end

function T.layout()
    local wrap = find("Wrap")
    cs.SetDepth(wrap, 7)
    assert(cs.GetDepth(wrap) == 7 and cs.GetDepth(find("Drag")) == 0)
    cs.SetPanelOffest(wrap, 3, 4)
    local offset = wrap:GetComponent("UIPanel").clipOffset
    assert(offset.x == 3 and offset.y == 4)

    local label = find("Widgets/Label"):GetComponent("UILabel")
    cs.SetAnchor(label.gameObject, find("Widgets"), true, 0, 5, true, 1, -5, false, 1, 0, true, 0, 2, 1)
    assert(label.leftAnchor.target == find("Widgets").transform and label.leftAnchor.absolute == 5)
    assert(label.rightAnchor.relative == 1 and label.rightAnchor.absolute == -5)
    assert(not label.topAnchor.hasTarget and label.bottomAnchor.absolute == 2 and label.updateAnchors == 1)
    cs.SetLabelPivot(label, 4)
    assert(label.pivot == 4)

    local widgets = find("Widgets")
    local w, h = cs.GetWidgetSize(widgets)
    assert(w == 100 and h == 50)
    cs.SetWidgetSize(widgets, 120, 60)
    w, h = cs.GetWidgetSize(widgets)
    assert(w == 120 and h == 60)
    cs.SetWidgetDepth(widgets, 3)
    local widget = widgets:GetComponent("UIWidget")
    assert(widget.depth == 3)
    cs.SetUIColor(widget, 1, 0, 0, 0.5)
    assert(widget.color.r == 1 and widget.color.g == 0 and near(widget.color.a, 0.5))
    cs.SetUIColor(widget, 0, 1, 0, 0)
    assert(widget.color.g == 1 and widget.color.a == 1)
    cs.SetUIHexColor(widget, "0000FF80")
    assert(widget.color.b == 1 and near(widget.color.a, 128 / 255))
    cs.SetUIHexColor(widget, "FF0000")
    assert(widget.color.r == 1 and widget.color.b == 0)
    cs.SetWidgetColor(widget, { r = 0, g = 0, b = 1, a = 1 })
    assert(widget.color.b == 1 and widget.color.r == 0)
end

function T.alpha()
    local alpha = find("Alpha")
    cs.SetAlpha(alpha, 0.3)
    assert(near(alpha:GetComponent("UIWidget").alpha, 0.3) and near(alpha:GetComponent("CPWidgetAlphaController").m_fAlpha, 0.3))
    cs.RefreshWidgetAlpha(alpha)
    cs.SetMeshRendererAlphaFollow(find("Alpha/Mesh"), alpha)

    local widgets = find("Widgets")
    cs.SetGray(widgets, true)
    local label = find("Widgets/Label"):GetComponent("UILabel")
    assert(label.color.r == 0.5 and label.color.b == 0.5)
    cs.SetGray(widgets, false)
    assert(label.color.r == 1)
    cs.SetGreyed(widgets, true)
    assert(label.Greyed and find("Widgets/Tex"):GetComponent("UITexture").Greyed)
    local scale = find("BtnScale"):GetComponent("UIButtonScale")
    cs.SetBtnScaleSelectedState(scale, true)
    assert(scale.isSelected)
end

-- a frame later: the mesh follows the widget's alpha
function T.alphaFollowed()
    local mat = find("Alpha/Mesh"):GetComponent("MeshRenderer").material
    assert(near(mat.color.a, 0.3), mat.color.a)
    cs.SetMeshRendererAlphaFollow(find("Alpha/Mesh"))
    cs.SetAlpha(find("Alpha"), 0.8)
end

function T.alphaStopped()
    assert(near(find("Alpha/Mesh"):GetComponent("MeshRenderer").material.color.a, 0.3))
end

function T.labels()
    local label = find("Widgets/Label"):GetComponent("UILabel")
    cs.SetLabelColorText(label, 3, 1, 0, 0, 0, 1, 0, 0, 0, 1)
    assert(label.gradientTop.r == 1 and label.gradientMiddle.g == 1 and label.gradientBottom.b == 1)
    assert(label.applyMiddleGradient == 1)
    cs.SetLabelGradientColor(label, 2, "FF0000", "00FF00")
    assert(label.applyGradient and label.applyMiddleGradient == 0 and label.gradientBottom.g == 1)
    cs.SetLabelGradientColor(label, 3, "FF0000", "00FF00", "0000FF")
    assert(label.applyMiddleGradient == 1 and label.gradientMiddle.g == 1 and label.gradientBottom.b == 1)
    cs.SetLabelFontSize(label, 30)
    cs.SetLabelAlignment(label, 1)
    cs.SetLabelEffectStyle(label, 2)
    assert(label.fontSize == 30 and label.alignment == 1 and label.effectStyle == 2)
    cs.SetLabelEffectColor(label, { r = 1, g = 0, b = 0, a = 1 })
    assert(label.effectColor.r == 1)
    cs.SetLabelEffectHexColor(label, "00FF00")
    assert(label.effectColor.g == 1 and label.effectColor.r == 0)
    local pool = find("Fonts/Label"):GetComponent("UILabel")
    pool.trueTypeFont = nil
    cs.SetLabelRebind(pool)
    assert(pool.trueTypeFont.name == "Title")
end

-- UICamera.lastWorldPosition is set by the test
function T.url(expected)
    local url = cs.GetUrlAtPosition(find("Widgets/Label"):GetComponent("UILabel"))
    assert(url == expected, tostring(url))
end

function T.textures()
    local tex = find("Widgets/Tex"):GetComponent("UITexture")
    assert(cs.LoadUITexture(tex, "UI/Test/Tex", 2, true) == true)
    assert(tex.m_bLoaded and tex.width == 4 and tex.height == 2)
    assert(cs.LoadUITexture(tex, "UI/Test/None", 2) == false)
    local w, h = cs.GetTexture2DSize(tex)
    assert(w == 4 and h == 2)
    local c = cs.GetPixelByUV(tex, 0.5, 0.25)
    assert(c.b == 1 and c.r == 0, tostring(c))
    c = cs.GetPixelByUV(tex, 0.5, 0.75)
    assert(c.r == 1)
    cs.SetTextureSize(tex, 40, 20)
    assert(tex.width == 40 and tex.height == 20)
    cs.SetUITextureUV(tex, 0.5, 0.25)
    assert(tex.uvRect.x == 0.5 and tex.uvRect.y == 0.25)
    cs.SetTextureFillAmount(tex, 0.5)
    assert(tex.fillAmount == 0.5)
    assert(cs.LoadUITextureMaterial(tex, 0) == true and tex.material.shader.name == "Unlit/Texture")
    cs.SetUITextureMaterialProperty(tex, "_Cutoff", 0.7)
    assert(near(tex.material:GetFloat("_Cutoff"), 0.7))

    local other = find("Alpha"):GetComponent("UIWidget")
    local created = find("Widgets")
    cs.AddUITexture(created, 1, 2, 0, "T", "UI/Test/Tex")
    local t2 = created.transform:Find("T"):GetComponent("UITexture")
    assert(t2.mainTexture ~= nil and t2.width == 4 and t2.transform.localPosition.y == 2)
    cs.SetUITexture(t2, nil)
    cs.SetUIMainTexture(t2, "UI/Test/Tex", true)
    assert(t2.mainTexture == tex.mainTexture)
    assert(cs.LoadUITextureColored(t2, "UI/Test/Tex", 0, true) == true)
    local t3 = created.transform:Find("Tex"):GetComponent("UITexture")
    cs.SetUITexture(t3, t2.mainTexture, true)
    assert(t3.mainTexture == t2.mainTexture and t3.width == 4)

    cs.SetMaterialShader(find("Custom"), "UI/Test/Tex", "Unlit/Transparent")
    local mat = find("Custom/Fx"):GetComponent("MeshRenderer").sharedMaterial
    assert(mat.shader.name == "Unlit/Transparent" and mat.mainTexture == tex.mainTexture)
    local sprite = find("Widgets/Sprite"):GetComponent("UISprite")
    cs.SetSpriteName(sprite, "icon")
    assert(sprite.spriteName == "icon")
end

function T.grids()
    local grid = find("Grid"):GetComponent("UIGrid")
    cs.SetGridWidth(grid, 50)
    cs.SetGridHeight(grid, 60)
    cs.SetGridDir(grid, 2)
    cs.SetGridColumn(grid, 3)
    cs.SetGridHideInActive(grid, true)
    assert(grid.cellWidth == 50 and grid.cellHeight == 60 and grid.arrangement == 1)
    assert(grid.maxPerLine == 3 and grid.hideInactive)
    local tbl = find("Table"):GetComponent("UITable")
    assert(not tbl.enabled)
    cs.SetUITableRepositionNow(tbl)
    assert(tbl.enabled)

    local parent = find("Grid")
    local label = cs.AddUILabel(parent, 0, 5, 0, 20, 6, "L", "hi", "Title")
    assert(label.fontSize == 20 and label.depth == 6 and label.text == "hi" and label.trueTypeFont.name == "Title")
    assert(label.transform.parent == parent.transform and label.gameObject.layer == parent.layer)
    local go = cs.AddGameObject(parent, 1, 2, 3, "G")
    assert(go.name == "G" and go.transform.localPosition.z == 3)
    local clone = cs.CloneUi(parent, go, false)
    assert(clone ~= go and not clone.activeSelf and clone.transform.parent == parent.transform)
    assert(cs.CloneUi(parent, go).activeSelf)
    cs.AddCustomWidget(find("Custom/Fx"), 3)
end

-- frames later: the custom widget took the panel's queue and clip
function T.custom()
    local fx = find("Custom/Fx"):GetComponent("MeshRenderer").sharedMaterial
    local sub = find("Custom/Fx/Sub"):GetComponent("MeshRenderer").sharedMaterial
    assert(fx.shader.name == "Hidden/Unlit/Transparent 1", fx.shader.name)
    assert(find("Custom/Fx"):GetComponent("UICustomWidget").depth == 3)
    assert(sub.renderQueue == fx.renderQueue + 5 and fx.renderQueue >= 3000, fx.renderQueue .. " " .. sub.renderQueue)
    assert(near(fx:GetVector("_ClipRange0").z, 1 / 100))
end

return T
