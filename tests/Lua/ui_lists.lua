-- U1-U3: wrap-content lists, the recycled wrap view, scroll views and spring panels.
local T = { inits = {}, clicks = {}, presses = {}, longs = {}, news = {}, view = {}, events = {} }

local function find(path)
    return T.root.transform:Find(path).gameObject
end

local function has(list, value)
    for _, v in ipairs(list) do
        if v == value then return true end
    end
    return false
end

function T.load()
    T.root = cs.LoadUIResources("UI/Test/UI_Test_Panel")
    assert(T.root ~= nil and not T.root.activeSelf)
    T.root:SetActive(true)
    local content = find("Wrap/Content")
    T.created = cs.InitWrapContent(content, find("Wrap/Item"), 7,
        function(go, wrapIndex, realIndex) T.inits[#T.inits + 1] = realIndex end,
        function(row, col, name) T.clicks[#T.clicks + 1] = { row, col, name } end,
        function(row, col) T.longs[#T.longs + 1] = { row, col } end,
        function(row, col, state) T.presses[#T.presses + 1] = { row, col, state } end)
    assert(T.created == 6 and content.transform.childCount == 6)
    cs.InitNewWrapContent(T, find("NewWrap/Content"), function(self, go, wrapIndex, realIndex)
        assert(self == T)
        T.news[#T.news + 1] = go.name
    end)
    local view = find("View/List"):GetComponent("UT_UIScrollView")
    assert(cs.IsWrapViewInitialized(view) == false)
    cs.InitWrapView(view, find("View/Item"),
        function(go, i) T.view[#T.view + 1] = i end,
        function(go) T.events[#T.events + 1] = "destroy" end)
    cs.AddWrapItemClick(view, function(go, i) T.events[#T.events + 1] = "click" .. i end)
    cs.AddWrapItemPress(view, function(go, pressed, i) T.events[#T.events + 1] = tostring(pressed) .. i end)
    cs.AddWrapItemLongPress(view, function(go, i) T.events[#T.events + 1] = "long" .. i end)
end

-- after a frame: the lists laid out their items
function T.filled()
    assert(#T.inits == 6 and has(T.inits, 0) and has(T.inits, -2))
    local content = find("Wrap/Content")
    local item = content.transform:GetChild(3).gameObject
    item:SendMessage("OnClick")
    assert(T.clicks[1][1] == -1 and T.clicks[1][2] == 1 and T.clicks[1][3] == item.name)
    item:SendMessage("OnPress", true)
    assert(T.presses[1][1] == -1 and T.presses[1][3] == true)
    assert(#T.news == 3)
    cs.UpdateAllItemsNew(find("NewWrap/Content"))
    assert(#T.news == 6)

    local uw = content:GetComponent("UIWrapContent")
    cs.SetWrapContentCapacity(content, 10)
    assert(uw.minIndex == -4 and uw.maxIndex == 0)
    T.inits = {}
    cs.MoveRelative(find("Wrap"), 0, 250, 0)
    assert(has(T.inits, -3), "a line recycled to realIndex -3")
    T.inits = {}
    cs.UpdateAllItems(content)
    assert(#T.inits == 6)
    local extra = 0
    cs.ListenerForWrapContent_OnInitializeItem(uw, function() extra = extra + 1 end)
    T.inits = {}
    cs.ReInitializeWrapContent(content)
    assert(has(T.inits, 0) and not has(T.inits, -3) and extra == 6)

    local view = find("View/List"):GetComponent("UT_UIScrollView")
    cs.SetWrapViewUpdateMode(true)
    cs.ResizeWrapItemCount(view, 20)
    assert(cs.IsWrapViewInitialized(view) and #T.view == 8 and T.view[1] == 1)
    local go = cs.FindWrapItemByIndex(view, 2, 2)
    assert(go == cs.FindWrapItemByRealIndex(view, 4))
    go:SendMessage("OnClick")
    go:SendMessage("OnPress", true)
    assert(T.events[1] == "click4" and T.events[2] == "true4")
    T.view = {}
    cs.MoveWrapToItem(view, 6, true)
    assert(cs.FindWrapItemByRealIndex(view, 1) == nil and cs.FindWrapItemByRealIndex(view, 11) ~= nil)
    assert(#T.view == 8 and has(T.view, 18))
    T.view = {}
    cs.UpdateWrapItems(view)
    assert(#T.view == 8)
    cs.ResetWrapItemPosition(view)
    assert(cs.FindWrapItemByRealIndex(view, 1) ~= nil)
end

-- after 0.5 s held: long presses
function T.held()
    assert(T.longs[1][1] == -1 and T.longs[1][2] == 1)
    assert(has(T.events, "long4"))
    local view = find("View/List"):GetComponent("UT_UIScrollView")
    cs.ResizeWrapItemCount(view, 2)
    assert(T.events[#T.events] == "destroy")
    local uw = find("Wrap/Content"):GetComponent("UIWrapContent")
    cs.SetWrapContentMinIndex(uw, -9)
    cs.SetWrapContentMaxIndex(uw, 1)
    cs.SetWrapContentItemCount(uw, 3)
    assert(uw.minIndex == -9 and uw.maxIndex == 1 and uw.itemCount == 3)
end

function T.scroll()
    local sv = find("Center"):GetComponent("UIScrollView")
    local drag = find("Drag"):GetComponent("UIDragScrollView")
    cs.SetScrollView(drag, sv)
    assert(drag.scrollView == sv)
    T.started, T.finished, T.stopped = 0, 0, 0
    cs.AddScrollViewDragStart(sv, function() T.started = T.started + 1 end)
    cs.AddScrollViewDragFinished(sv, function() T.finished = T.finished + 1 end)
    cs.AddScrollViewStopMoving(sv, function() T.stopped = T.stopped + 1 end)
    cs.AddOnCenterCallback(find("Center/Grid"), function(go) T.centered = go.name end)
    cs.SetScrollViewContentPivot(sv, 3)
    assert(sv.contentPivot == 3)
    cs.ResetScrollViewPosition(sv)
    local x, y = cs.GetScrollViewDragAmount(sv)
    assert(math.abs(x) < 0.01, "at the left: " .. x)
    cs.MoveRelative(find("Center"), -100, 0, 0)
    x, y = cs.GetScrollViewDragAmount(sv)
    assert(x > 0.9, "to the right: " .. x)
    cs.ResetScrollViewPosition(sv)
    local sp = find("Wrap"):GetComponent("SpringPanel")
    cs.SetSpringPanelStrength(sp, 20)
    cs.SetSpringPanelTargetPos(sp, 0, 30, 0)
    assert(sp.strength == 20 and cs.GetSpringPanelTarget(find("Wrap")).y == 30)
    sp.enabled = true
end

-- after a touch dragged the centre view 80 px left, and the springs settled
function T.scrolled()
    assert(math.abs(find("Wrap").transform.localPosition.y - 30) < 1)
    assert(T.started == 1 and T.finished == 1 and T.stopped >= 1)
    assert(T.centered == "P1", tostring(T.centered))
end

return T
