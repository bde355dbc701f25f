-- Entry script: ScriptMgr.Init("main") runs it after init and calls Init; C# calls the
-- functions of the returned table by name.
local M = {}

local function call(handlers, key, ...)
    local fn = handlers[key]
    if fn then
        return fn(...)
    end
end

function M.Init()
    cs.SetLuaInitOver()
end

function M.Update(frame, time, realTime, delta)
    for _, system in pairs(systems) do
        if system.update then
            system.update(frame, time, realTime, delta)
        end
    end
end

function M.CallSystem(system, fn, ...)
    local handlers = systems[system]
    if handlers then
        return call(handlers, fn, ...)
    end
end

function M.pollMessage(msgType, data)
    return call(net_handlers, msgType, data)
end

function M.processMsg_BattleServer(msgType, data)
    return call(battle_handlers, msgType, data)
end

function M.event_dispatch(eventType, ...)
    return call(event_handlers, eventType, ...)
end

function M.on_ui_event_listener(key, idx, ...)
    local listener = ui_listeners[key]
    if listener then
        return call(listener, idx, ...)
    end
end

function M.unreg_event_listener(key)
    ui_listeners[key] = nil
end

function M.stackTrace()
    return debug.traceback()
end

function M.Lan(key)
    return strings[key] or key
end

function M.FindCsvItem(name, id)
    local t = csv[name]
    return t and t[id]
end

function M.remotectrl(ctrl)
    return {
        handleMsg = function(msgType, json)
            return call(remote_handlers, msgType, json, ctrl)
        end
    }
end

function M.loadScene(level, force)
    cs.LoadScene(level, force)
end

-- No quit dialog here: the answer is 0, quit.
function M.show_ask_quit()
    cs.QuitGame(0)
end

M.confirm_quit = M.show_ask_quit

-- Left to system_misc handlers of the same name.
for _, name in ipairs({ "Pause", "clear_ui", "clear_screen_click_fx", "show_banned_messagebox" }) do
    M[name] = function(...)
        return M.CallSystem("system_misc", name, ...)
    end
end

return M
