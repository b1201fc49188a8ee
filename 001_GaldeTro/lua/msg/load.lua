-- The server's Type 7 messages (game loading and reconnect snapshots): each subtype maps to what the game shows.
local handlers = {}

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/load: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
