-- The choosing rules the C# asks while the player picks cards and targets. A prompt names its
-- rule in CardManager.ChooseLimit (0: none, the C# asks nothing) and the rule's number in
-- ChooseParam (msg/run): 1 a target for each card chosen, 2 cards of one suit (ChooseParam: 1
-- club, 2 heart, 3 spade, 4 diamond), 3 every seat that may be chosen is chosen at once.
local CS = CS
local Suits = { CS.Suit.Club, CS.Suit.Heart, CS.Suit.Spade, CS.Suit.Diamond }

-- The rule, and the suit rule 2 names.
local function Rule()
    local cards = CS.CardManager.Instance
    return cards.ChooseLimit, Suits[cards.ChooseParam]
end

-- Each change of a selection in SystemGame.WaitChoose: may change param's ranges, confirm, auto.
function ChooseFilter(param)
    local rule, suit = Rule()
    if rule == 1 then
        param.targetNum = param.cards.Count
        param.targetNum2 = param.cards.Count
    elseif rule == 2 then
        for k = 0, param.cards.Count - 1 do
            if param.cards[k].Suit ~= suit then
                param.confirm = false
            end
        end
    elseif rule == 3 then
        param.auto = true
    end
end

-- A card of the double-card window (in its upper row or not) stays selectable.
function HandleDoubleFilter(card, up)
    return WindowChooseFilter(card)
end

-- A card of a card window stays selectable.
function WindowChooseFilter(card)
    local rule, suit = Rule()
    return rule ~= 2 or card.Suit == suit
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
