-- Runs the tiled map tests' Lua lines in the game's Lua state; their results come back.
local M = {}

function M.run(code)
    return assert(load(code))()
end

return M
