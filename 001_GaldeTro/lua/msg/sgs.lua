-- The server's Type 4 messages (menu and lobby replies): each subtype maps to the SystemMenu
-- method that shows it.
local CS = CS
local Data = CS.Data

local function Menu()
    return CS.SystemMenu.Instance
end

local handlers = {}

-- 1 entered a room: ints seats, my seat, room id, mode, time, least players, tier, pile off (1)
handlers[1] = function(m)
    local i = m.IntMsg
    Menu():EnterRoom(i[0], i[1], i[2], i[3], i[4], i[5], i[6], i[7])
end

-- 2 another player entered the room: ints seat, head; strings name
handlers[2] = function(m) Menu():OtherEnterRoom(m.IntMsg[0], m.IntMsg[1], m.StrMsg[0]) end
-- 3 a player left the room (my own seat: I left): ints seat
handlers[3] = function(m) Menu():LeaveRoom(m.IntMsg[0]) end
-- 4 a player is ready or no longer: ints seat, cancelled (1)
handlers[4] = function(m) Menu():PlayerPrepareGame(m.IntMsg[0], m.IntMsg[1] == 1) end
-- 5 the game starts
handlers[5] = function(m) Menu():EnterGame() end
-- 6 matchmaking ended
handlers[6] = function(m) Menu():ClosePiPeiWindow() end

-- 13 the menu's start data: ints the number of free heroes, the number of skins, then one ban
-- code (mode * 10 + tier) per ban; strings the free heroes, the skins (hero_skin), then the
-- hero of each ban
handlers[13] = function(m)
    local free, skins = m.IntMsg[0], m.IntMsg[1]
    Data.XianMian:Clear()
    Data.Skin:Clear()
    Data.Ban:Clear()
    local owned, bans = {}, {}
    for i = 0, m.StrMsg.Count - 1 do
        local s = m.StrMsg[i]
        if i < free then
            Data.XianMian:Add(s)
        elseif i < free + skins then
            local hero, skin = string.match(s, "^(.*)_(%d+)$")
            owned[hero] = owned[hero] or {}
            table.insert(owned[hero], tonumber(skin))
        else
            bans[s] = bans[s] or {}
            table.insert(bans[s], m.IntMsg[i - free - skins + 2])
        end
    end
    for hero, list in pairs(owned) do
        Data.Skin[hero] = list
    end
    for hero, list in pairs(bans) do
        Data.Ban[hero] = list
    end
end

-- 14 still in a game: back to it
handlers[14] = function(m) Menu():Reconnect() end

-- 22 the friend list: ints head and state of each friend (0 idle, 1 in a game, 2 asks to be a
-- friend, 4 offline); strings their names. An empty list clears the window.
handlers[22] = function(m)
    if m.StrMsg.Count == 0 then
        Menu():SetFriend("", 0, 3)
    end
    for i = 0, m.StrMsg.Count - 1 do
        Menu():SetFriend(m.StrMsg[i], m.IntMsg[2 * i], m.IntMsg[2 * i + 1])
    end
end

-- 24 an invite: ints seats, seat, room id, mode, time, least players, tier, pile off (1);
-- strings who invites
handlers[24] = function(m)
    local i = m.IntMsg
    Menu():GetInvite(i[0], i[1], i[2], i[3], i[4], i[5], i[6], i[7], m.StrMsg[0])
end

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/sgs: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
