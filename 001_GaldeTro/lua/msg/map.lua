-- The server's Type 9 messages (map mode): each subtype maps to what the game shows.
local handlers = {}

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/map: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
