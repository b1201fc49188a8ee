-- The server's Type 7 messages (game loading and reconnect snapshots): each subtype maps to what the game shows.
local CS = CS

local handlers = {}

-- 1 a card in a seat's area: ints seat, card id, suit (1 club, 2 heart, 3 spade, 4 diamond),
-- number, nature (1 thunder, 2 fire; may be left out); strings area (h hand, e equipment, j judge), card, the
-- delayed trick it counts as (j)
handlers[1] = function(m)
    local i, s = m.IntMsg, m.StrMsg
    local room = CS.Room.Instance
    local player = room.PlayerList[i[0]]
    local card = CS.CardInfo(s[1], i[2], i[3], i.Count > 4 and i[4] or 0)
    card.Id = i[1]
    if s[0] == "h" then
        player:StartCoroutine(player:Draw(card, player == room.Self, false))
        player.CardCount = player.HandCard.Count
    elseif s[0] == "e" then
        player:AddEquipCard(card)
    else
        player:AddJudgeCard(card, s.Count > 2 and s[2] or s[1])
    end
end

-- 2 the snapshot is complete: ints the clock, the cards in the pile, the round
handlers[2] = function(m)
    local game, i = CS.SystemGame.Instance, m.IntMsg
    game:SetTime(i[0])
    game.PileNum = i[1]
    game.RoundNum = i[2]
    game:ChooseHeroEnd()
    game:ReconnectSuccess()
end

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/load: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
