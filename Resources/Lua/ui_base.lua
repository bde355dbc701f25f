-- UIScript calls Hook(self) on each UI table once self._mono (the UIScript) is set; the
-- table then reaches these shared methods.
local base = {}
base.__index = base

function base:Wait(sec, cb)
    return self._mono:WaitForLua(sec, cb)
end

function base:Step(frames, cb)
    return self._mono:StepForLua(frames, cb)
end

function base:StopWait(id)
    self._mono:StopCoroutineForLua(id)
end

function base:AddUIEvent(go, idx, fn)
    return add_ui_event(go, idx, fn)
end

local M = {}

function M.Hook(self)
    if getmetatable(self) == nil then
        setmetatable(self, base)
    end
end

return M
