-- Run first by ScriptMgr: the tables the entry script (main) dispatches into.
-- Other scripts and tests add their handlers to them.

-- CallSystem(system, fn, ...) calls systems[system][fn](...)
systems = { system_player = {}, system_misc = {} }
-- pollMessage(type, bytes) calls net_handlers[type](bytes)
net_handlers = {}
-- The game server's answer to N_ENTER_GAME (1) is only logged: the game's own scripts, which go on
-- from the login view, are not part of this project.
net_handlers[1] = function(bytes) print("N_ENTER_GAME answered: " .. #bytes .. " bytes") end
-- processMsg_BattleServer(type, bytes) calls battle_handlers[type](bytes)
battle_handlers = {}
-- event_dispatch(type, ...) calls event_handlers[type](...)
event_handlers = {}
-- remotectrl's handleMsg(type, json) calls remote_handlers[type](json, ctrl)
remote_handlers = {}
-- key from cs.AddUIEvent -> { [event index] = fn(go, ...) }
ui_listeners = {}
-- Lan(key) gives strings[key], or the key itself
strings = {}
-- FindCsvItem(name, id) gives csv[name][id]
csv = {}

-- Listens to NGUI event idx (UIEventType) of go; returns the listener key.
function add_ui_event(go, idx, fn)
    local key = cs.AddUIEvent(go, idx)
    local listener = ui_listeners[key]
    if not listener then
        listener = {}
        ui_listeners[key] = listener
    end
    listener[idx] = fn
    return key
end
