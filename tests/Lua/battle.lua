-- Issue 8: the battle exports (BattleFieldExport2Lua, the bullets and chains of EffectExport2Lua).
local T = {}
local buffs = {}

-- B15: a bullet's buff arrives as event 1.
event_handlers[1] = function(buff)
    buffs[#buffs + 1] = buff
end

-- A battlefield with a spear (1), archer (2) and cavalry (3) troop on each side: gid side*10+type,
-- x type*20, z 0 (blue, side 2) or 30 (red, side 1).
function T.create()
    cs.CreateBattlefield(false)
    cs.AddFormation(1, 4, 4, 4, "xz|a-4|-2|0|2|0|-2|-2|2|-2", "1|1|1|1")
    local models = { "_s", "Spear", "_a", "Archer", "_c", "Cavalry" }
    for i = 1, 6, 2 do
        cs.AddMilitypeInfo("1" .. models[i], "Battle/Soldier/" .. models[i + 1], "NPC", 1.5, 20, 10, false, false, "", "", 0, false)
    end
    for side = 1, 2 do
        for m = 1, 3 do
            cs.AddWarrior(side * 10 + m, side, m * 20, (2 - side) * 30, 100, 100, 1, m, 0, side == 2, 0, false, models[m * 2 - 1], 1)
        end
    end
    return cs.IsBattlefieldInitialized()
end

-- Any cs function by name, for the steps the test takes between frames.
function T.call(name, ...)
    return cs[name](...)
end

-- Poses as a flat {gid, x, z, ...} list.
function T.poses()
    local p = cs.GetWarriorsPoses(false, 0)
    return table.unpack(p)
end

-- B16: a point bullet, a tracked bullet from troop 21 to 11 and a ground bullet.
function T.bullets()
    return cs.AddBullet("b1", 0, 0, 0, 0, 0, 10, 2, 1, "Battle/Fx/fire", "Battle/Fx/hit", "Battle/Fx/bullet", false, 0),
        cs.AddBattleBullet("b2", true, 21, 11, 3, 1, "", "Battle/Fx/hit", "Battle/Fx/bullet", true, 0),
        cs.AddBattleBulletP2P("b3", 0, 0, 10, 10, 0, 1, "", "", "Battle/Fx/bullet", false, 0)
end

-- B19: a chain from troop 21 to 11 and 12 whose jumps get displacement dist/10 and double width.
function T.chain()
    cs.SetChainCalculateFunction("Battle/Fx/chain", function(dist, displacement, width)
        return dist / 10, width * 2
    end)
    local chain = cs.AddChain("Battle/Fx/chain", 0.3, 1, 15, 0, 0.5, 0.1, 2, 1)
    cs.SetChainTarget(chain, 21, 11, 12)
    return chain
end

function T.buffs()
    return table.unpack(buffs)
end

return T
