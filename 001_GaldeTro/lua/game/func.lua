-- The choosing rules the C# asks while the player picks cards and targets; in their plainest form
-- each choice stays as the C# sets it.
local CS = CS

-- Each change of a selection in SystemGame.WaitChoose: may change param's ranges, confirm, auto.
function ChooseFilter(param)
end

-- A card of the double-card window (in its upper row or not) stays selectable.
function HandleDoubleFilter(card, up)
    return true
end

-- A card of a card window stays selectable.
function WindowChooseFilter(card)
    return true
end

-- A card known at any seat, by its id (card buffs show these).
function GetCardById(id)
    local players = CS.Room.Instance.Players
    for i = 0, players.Count - 1 do
        local info = players[i]:GetCardInfo(id)
        if info ~= nil then
            return info
        end
    end
end
