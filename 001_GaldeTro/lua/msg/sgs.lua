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

-- 9 bought, or a collection reward claimed: strings the hero, or the skin as hero_skin
handlers[9] = function(m) Menu():BuyHero(m.StrMsg[0]) end

-- 10 heroes drawn: strings one or five heroes. One already owned shows its refund (a fifth of its
-- price in boxes); the others become owned.
handlers[10] = function(m)
    Menu():SetZhaoMuResult(m.StrMsg)
    for i = 0, m.StrMsg.Count - 1 do
        if not Data.Heros:Contains(m.StrMsg[i]) then
            Data.Heros:Add(m.StrMsg[i])
        end
    end
end

-- 11 a prize (what a skin draw gives): ints kind (0 money, 1 boxes, 2 mint, 3 gem) and amount of
-- each item; strings the tip
handlers[11] = function(m) Menu():GetPrize(m.IntMsg, m.StrMsg[0]) end

-- 12 a ban's result: ints reason (0 banned, 1 unbanned, 2 too few heroes owned, 3 too few bans
-- left), code (mode * 10 + tier); strings the hero
handlers[12] = function(m) Menu():BanResult(m.IntMsg[0], m.IntMsg[1], m.StrMsg[0]) end

-- 15 a purchase or a draw refused: ints what is short (0 money, 1 boxes, 2 mint, 3 gem)
local Short = { [0] = "北宸券不足", "北宸宝盒不足", "北宸宝结不足", "北宸钻不足" }
handlers[15] = function(m) Menu():Alert(Short[m.IntMsg[0]]) end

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
-- friend, -1 offline); strings their names. An empty list clears the window.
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
