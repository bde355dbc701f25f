-- UI/Prefab/UI_Select_Server: the login view's server list. A row (a clone of item) per server of
-- cs.GetServersInfo(); a click selects the server (cs.SetSelectServer) and closes the list.
local M = {}

-- UIScript injects grid and item into M and calls Start(gameObject).
function M.Start(go)
    local info = cs.GetServersInfo()
    local names = {}
    for _, s in ipairs(info.server_list) do
        local id, name = s[1], s[2]
        local row = cs.CloneUi(M.grid, M.item, true)
        row.name = "Server" .. id
        row:GetComponent("UILabel").text = name
        add_ui_event(row, 0, function()
            cs.SetSelectServer(id)
            go:SetActive(false)
        end)
        names[#names + 1] = id .. " " .. name
    end
    print("server list: " .. table.concat(names, ", "))
end

return M
