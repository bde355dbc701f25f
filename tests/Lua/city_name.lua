-- The city label's UI script (UIScript on UI_Cross_Server_Battle_City_Name): marks a refresh.
local T = {}

function T.OnRefresh()
    T._mono.gameObject.name = "refreshed"
end

return T
