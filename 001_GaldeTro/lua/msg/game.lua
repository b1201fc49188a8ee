-- The server's Type 5 messages (in-game state): each subtype maps to what the game shows.
local handlers = {}

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/game: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
