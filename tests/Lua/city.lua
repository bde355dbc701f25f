-- City, NPCs, pools and the cross-server map (issue 12), called step by step from CityTests.
local T = {}

function T.npcs(parent, cam)
    local npc = cs.LoadFunctionalNPC("City/NPC/npc", 5, 0, 0, 90, 2, 7, 20, parent, 1, 1, 1, "")
    cs.AddFunctionBoardToNPC(npc, "City/Tex/board")
    local patrol = cs.LoadNonFunctionalNPC("City/NPC/npc", 0, 0, 0, 0, 1, 8, 20, parent, "City/Path/npc_path", 0.5, 0, 1, "walk", 1, 0, 0)
    local high = cs.LoadFunctionalNPC("City/NPC/npc", 5, 0, 0, 0, 1, 10, 20, parent, 3, 0, 0, "1 2 1")
    local box = cs.LoadFunctionalNPC("City/NPC/npc", 5, 0, 0, 0, 1, 11, 20, parent, 1, 0, 0, "1 0.5 1")
    cs.AddDungeonNPC(parent, 9)
    return npc, patrol, high, box
end

function T.remove_board(npc)
    cs.RemoveFunctionBoardFromNPC(npc)
end

function T.move(go, mode)
    cs.AddMoveControl(go, 0, 0, 0, 10, 0, 0, 0, 1, 0.5, "attack", mode, true)
end

function T.stop(go, stop)
    cs.SetMoveControlState(go, stop)
end

function T.walk(go, trans)
    cs.WalkAlongPath(go, "City/Path/npc_path", 0.25)
    return cs.PubCalcKojiRotateAngle(trans, 1, 0), cs.PubCalcKojiRotateAngle(trans, -1, 0)
end

function T.pools(template)
    local pool = cs.CreatePool("npcs", "City/NPC", "npc", 1, 2, 0)
    assert(pool:GetName() == "npcs")
    cs.CreatePoolByTemplate("copies", template, 0, 0, false)
    local q = {0, 0, 0, 1}
    local a = cs.Spawn("npcs", {1, 2, 3}, q, nil)
    local b = cs.Spawn("npcs", {0, 0, 0}, q, nil)
    assert(a and b and a ~= b and cs.Spawn("npcs", {0, 0, 0}, q, nil) == nil)
    cs.Despawn("npcs", a)
    assert(not a.activeSelf and cs.Spawn("npcs", {0, 0, 0}, q, nil) == a)
    -- a copy given back twice is handed out once
    local c = cs.Spawn("copies", {1, 0, 0}, q, template)
    cs.Spawn("copies", {2, 0, 0}, q, template)
    cs.Despawn("copies", c)
    cs.Despawn("copies", c)
    assert(cs.Spawn("copies", {0, 0, 0}, q, template) == c)
    assert(cs.Spawn("copies", {0, 0, 0}, q, template) ~= c)
    cs.DeletePool("copies")
    return a, b
end

function T.routes(root)
    cs.BuildCrossServerPath()
    local p = cs.GetCrossServerPosByProgress(0.5, {1, 2, 3})
    local q = cs.GetCrossServerPosByProgress(1, {1, 2, 3})
    local r = cs.GetCrossServerPosByDistance(1, 2, 3)
    local back = cs.GetCrossServerPosByDistance(2, 1, 1)
    local none = cs.GetCrossServerPosByDistance(1, 3, 1)
    local line = cs.CreateCrossServerLine(2, 0.5, 0.1, root)
    line:Begin()
    for i = 0, 10, 5 do
        line:AddPoint(cs.GetCrossServerPosByDistance(1, 2, i * 0.5))
    end
    line:End()
    -- the last leg has no route (2|4), or a route of one node (3|4)
    local lost = cs.GetCrossServerPosByProgress(1, {1, 2, 4})
    local short = cs.GetCrossServerPosByProgress(1, {2, 3, 4})
    return p, q, r, back, none, cs.GetCrossServerPathLength(2, 3), lost, short
end

function T.city(parent, pos)
    local label = cs.CreateCityItem(parent, pos)
    local flag = cs.CreateCityAttackItem(parent, {0, 0, 0})
    cs.RefreshCityItem(label)
    assert(label == 1 and flag == 2)
    return label, flag, cs.GetCityItem(label)
end

function T.city_delete(label, flag)
    cs.DeleteCityItem(label)
    cs.DeleteCityAttackItem(flag)
    assert(cs.GetCityItem(label) == nil)
    cs.ClearCityItems()
    return cs.CreateCityItem(nil, {0, 0, 0})
end

function T.stage(model, camera)
    return cs.CharacterComeOnStage(model, {1, 2, 3}, 0.5, camera)
end

function T.exit(model)
    return cs.CharacterExitStage(model)
end

function T.fief(icon, kingdom, copy, source)
    cs.PlayFiefResourceAnimation(icon, nil, icon.transform.parent:Find("Target").gameObject, 1, 2)
    cs.SetFiefKingdom(kingdom, 2)
    cs.SyncModelAnimation(copy, source)
end

return T
