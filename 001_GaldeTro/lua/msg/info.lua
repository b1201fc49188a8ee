-- The server's Type 3 messages (notices and the player's purse): each subtype maps to the
-- SystemMenu method that shows it.
local CS = CS

local function Menu()
    return CS.SystemMenu.Instance
end

local handlers = {}

-- 1 money: ints money, boxes
handlers[1] = function(m) Menu():SetMoney(m.IntMsg[0], m.IntMsg[1]) end
-- 2 items: ints mint, gem
handlers[2] = function(m) Menu():SetItem(m.IntMsg[0], m.IntMsg[1]) end
-- 3 a short notice (a refusal, a request sent): strings text
handlers[3] = function(m) Menu():Alert(m.StrMsg[0]) end
-- 4 a long notice in the tip window: strings text
handlers[4] = function(m) Menu():SetTipWindow(m.StrMsg[0]) end

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/info: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
