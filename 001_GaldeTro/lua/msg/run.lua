-- The server's Type 6 messages (in-game flow): each subtype maps to what the game shows.
-- Subtypes 1 to 15 are prompts: their first int is the op that the answer sends back; 16 to 18
-- follow a prompt; from 20 they push the table's state.
local CS = CS
local Vector2 = CS.UnityEngine.Vector2

local function Game()
    return CS.SystemGame.Instance
end

local function Cards()
    return CS.CardManager.Instance
end

local function Window()
    return CS.Window.Instance
end

local function Seat(seat)
    return CS.Room.Instance.PlayerList[seat]
end

-- The prompt's op, which every answer carries back.
local function Op(m)
    CS.GameManager.op = m.IntMsg[0]
end

-- The strings of m from index first on, as a Lua list.
local function Strings(m, first)
    local list = {}
    for k = first, m.StrMsg.Count - 1 do
        table.insert(list, m.StrMsg[k])
    end
    return list
end

-- Cards written as (id, suit, number) triples in the ints from index first, their names in the
-- strings from index names: count cards (all that follow when nil).
local function CardList(m, first, names, count)
    local i, list = m.IntMsg, {}
    count = count or (i.Count - first) // 3
    for k = 0, count - 1 do
        local at = first + 3 * k
        local card = CS.CardInfo(m.StrMsg[names + k], i[at + 1], i[at + 2])
        card.Id = i[at]
        table.insert(list, card)
    end
    return list
end

-- A card window slides down from above the screen.
local function Enter(window)
    local w = Window()
    w:StartCoroutine(w:WindowEnter(window, Vector2(0, 0)))
end

-- A new choice's filters (InitChooseParam), with its rule (game/func) and the rule's number from
-- ints first and first + 1 when given.
local function Rule(m, first)
    local cards = Cards()
    cards:InitChooseParam()
    if m.IntMsg.Count > first + 1 then
        cards.ChooseLimit = m.IntMsg[first]
        cards.ChooseParam = m.IntMsg[first + 1]
    end
end

local handlers = {}

-- 1 my play phase: ints op. A card picked shows its targets; 确定 uses it (8,1), 结束出牌 ends
-- the phase.
handlers[1] = function(m)
    local game = Game()
    Op(m)
    _G.Asked = nil
    Cards():InitParam()
    game:CreateActionOptions(false)
    game:StartCoroutine(game:WaitChooseCardToUse(true))
end

-- 2 a card asked for: ints op, play it out (1: answered with 8,2) or use it (0: 8,1); strings
-- tip, the cards that answer (game/player.CanUse reads them in Asked). 取消 answers with none.
handlers[2] = function(m)
    local game, cards = Game(), Cards()
    Op(m)
    local asked = {}
    for _, name in ipairs(Strings(m, 1)) do
        asked[name] = true
    end
    _G.Asked = asked
    cards:InitParam()
    cards.isUseOut = m.IntMsg[1] == 1
    cards.SpecialChoose = true
    game:CreateActionOptions(true)
    game:StartCoroutine(game:WaitChooseSpecialCardUse(m.StrMsg[0], true))
end

-- 3 options (yes or no, or up to seven): ints op; strings tip, the options. A press answers
-- (8,11) op, its index.
handlers[3] = function(m)
    Op(m)
    Game():SetTip(m.StrMsg[0])
    Game():CreateOptions(Strings(m, 1))
end

-- 4 choose cards and targets (discard, respond, give): ints op, cards from, to, targets from,
-- to, cancel (1), then the rule and its number (game/func.ChooseFilter, may be left out), then
-- the seats that may be chosen (none: any); strings tip, region (h hand, e equipment). 确定 sends
-- (8,3) op, cards, -1, targets; 取消 (8,3) op, -1; 一键选择 (five cards or more) picks.
handlers[4] = function(m)
    local game, cards, i = Game(), Cards(), m.IntMsg
    Op(m)
    Rule(m, 6)
    if i.Count > 8 then
        local seats = {}
        for k = 8, i.Count - 1 do
            seats[i[k]] = true
        end
        cards.ChoosePlayerFilter = function(player) return seats[player.SeatId] == true end
    end
    game:CreateChooseOptions(m.StrMsg[1], i[5] == 1, true, true, i[2])
    game:SetTip(m.StrMsg[0])
    game:StartCoroutine(game:WaitChoose(i[1], i[2], i[3], i[4]))
end

-- 5 pick a seat's hand cards: ints op, seat, cancel (1), cards from, to, face up (1), rule,
-- number; strings label, tip. A pick or 确定 sends (8,3) op, cards, -1; 取消 (8,3) op, -1.
handlers[5] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    Rule(m, 6)
    w:CreateChooseMiddleCardWindow(Seat(i[1]), i[2] == 1, i[3], i[4], s[0], s[1], i[5] == 1)
    Enter(w.ChooseMiddleCardWindow)
end

-- 6 pick a seat's cards by area: as 5; strings label, tip, region (h, e, j).
handlers[6] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    Rule(m, 6)
    w:CreateChooseFullCardWindow(Seat(i[1]), i[2] == 1, i[3], i[4], s[0], s[1], s[2], i[5] == 1)
    Enter(w.ChooseFullCardWindow)
end

-- 7 pick among shown cards: ints op, cancel (1), cards from, to, then (id, suit, number) of each;
-- strings label, tip, the cards' names.
handlers[7] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    Cards():InitChooseParam()
    w:CreateChooseLittleCardWindow(CardList(m, 4, 2), i[1] == 1, s[0], s[1], i[2], i[3])
    Enter(w.ChooseLittleCardWindow)
end

-- 8 two rows of cards: ints op, seat, face up (1), cards from, to, pick (1: pick cards, 8,3;
-- 0: swap them, DistributeCard/SwapCard then 8,10), hidden rows (3 both, 4 upper, 5 lower), rule,
-- number, cards in the upper row, then (id, suit, number) of each; strings label, tip, the rows'
-- names, the cards' names.
handlers[8] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    Rule(m, 7)
    local up = CardList(m, 10, 4, i[9])
    local down = CardList(m, 10 + 3 * i[9], 4 + i[9])
    w:CreateChooseDoubleCardsWindow(i[1], i[2] == 1, up, down, i[3], i[4], s[0], s[1], s[2], s[3], i[5] == 1, i[6])
    Enter(w.ChooseDoubleCardWindow)
end

-- 9 move an equipment or judge card between two seats: ints op, seat, seat; strings label, tip,
-- the ids that may move.
handlers[9] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    Cards():InitChooseParam()
    w:CreateMoveCardWindow(i[1], i[2], s[0], s[1], table.concat(Strings(m, 2), ","))
    Enter(w.MoveCardWindow)
end

-- 10 options in a window: ints op, picks from, to (1, 1: a press answers); strings label, tip,
-- the options. Answers (8,11) op, the indexes.
handlers[10] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    w:CreateControlWindow(Strings(m, 2), s[0], s[1], i[1], i[2])
    Enter(w.ControlWindow)
end

-- 11 options in columns: ints op, seat, cancel (1), picks (1: a press answers), picks a column;
-- strings label, tip, the options with @ closing each column (none: A to K).
handlers[11] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    w:CreateMultiWindow(i[1], i[2] == 1, i[3], i[4], s[0], s[1], Strings(m, 2))
    Enter(w.MultiWindow)
end

-- 12 choose among up to four groups of cards: ints op, seat, face up (1), cancel (1), groups
-- from, to, the number of groups, the cards in each, then (id, suit, number) of each card;
-- strings label, tip, the groups' names, the cards' names. 确定 sends (8,11) op, the groups;
-- 取消 (8,11) op.
handlers[12] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    local groups, first, names = i[6], 7 + i[6], 2 + i[6]
    local caches = { w.ChooseCache, w.ChooseCache2, w.ChooseCache3, w.ChooseCache4 }
    for g = 1, 4 do
        caches[g]:Clear()
        if g <= groups then
            for _, card in ipairs(CardList(m, first, names, i[6 + g])) do
                caches[g]:Add(card)
            end
            first, names = first + 3 * i[6 + g], names + i[6 + g]
        end
    end
    local titles = {}
    for g = 1, groups do
        table.insert(titles, s[1 + g])
    end
    w:CreateSortCardWindow(i[1], i[2] == 1, i[3] == 1, i[4], i[5], s[0], s[1], titles)
    Enter(CS.SystemGame.Instance.Reference.SortCardWindow)
end

-- 13 choose heroes: ints op, seat, heroes from, to, and one of the hero's skills too (1: the
-- skills of skill/config HuaShenBan, and lord's and such, left out); strings label, tip, the
-- heroes. 确定 sends (8,8) op | | heroes (or hero, skill).
handlers[13] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    w:CreateChooseHeroWindow(i[1], i[2], i[3], i[4], Strings(m, 2), s[0], s[1])
    Enter(w.ChooseHeroWindow)
end

-- 14 choose skills: ints op, seat, skills from, to; strings label, tip, each hero's skills as
-- hero:skill, skill, ... (the window's hero:skill,skill|hero:skill). 确定 sends (8,8) op | | skills.
handlers[14] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    local list = ""
    for k, skill in ipairs(Strings(m, 2)) do
        list = list .. (k == 1 and "" or skill:find(":") and "|" or ",") .. skill
    end
    w:CreateChooseSkillWindow(i[1], i[2], i[3], list, s[0], s[1])
    Enter(w.ChooseSkillWindow)
end

-- 15 share out cards: ints op, seat, face up (1), the number of areas (1 to 3), then (id, suit,
-- number) of each card; strings label, tip, the cards' place, the areas' names, the cards' names.
-- A card dragged sends DistributeCard op, id, area; 确定 (8,10) op.
handlers[15] = function(m)
    local i, s, w = m.IntMsg, m.StrMsg, Window()
    Op(m)
    w.ChooseCache:Clear()
    for _, card in ipairs(CardList(m, 4, 3 + i[3])) do
        w.ChooseCache:Add(card)
    end
    local areas = {}
    for k = 1, i[3] do
        table.insert(areas, s[2 + k])
    end
    w:CreateFenPeiWindow(i[1], i[2] == 1, s[0], s[1], s[2], areas)
    Enter(w.FenPeiWindow)
end

-- 16 a shared-out card moved: ints seat, card id, area (0 the cards' place, 1 to 3)
handlers[16] = function(m)
    local i = m.IntMsg
    Window():HandleFenPeiCard(i[0], i[1], i[2])
end

-- 17 cards of the two rows swapped: ints seat, card id, the card swapped with (-1: to the other row)
handlers[17] = function(m)
    local i = m.IntMsg
    Window():HandleDoubleCard(i[0], i[1], i[2])
end

-- 18 the prompt is over (answered, or the time is up): ints 1 also ends a skill's choice
-- (StopAllWait), 0 the prompt's wait alone (StopWait). Closes the options and a card window.
handlers[18] = function(m)
    local game, w = Game(), Window()
    if m.IntMsg.Count > 0 and m.IntMsg[0] == 1 then
        game:StopAllWait()
    else
        game:StopWait()
    end
    game:ClearOptions()
    game:AfterChooseToUse()
    game:AfterChoose(true)
    Cards():PostUseCard()
    if w.Now ~= nil then
        w:StartCoroutine(w:WindowExit(w.Now))
    end
end

-- 20 a seat's turn: ints seat, stage (1 start, 2 prepare, 3 judge, 4 draw, 5 play, 6 discard,
-- 7 end, 0 out). At the start, the seat's uses of skills and of sha this turn go back to 0.
handlers[20] = function(m)
    local player = Seat(m.IntMsg[0])
    CS.Room.Instance.NowSeat = m.IntMsg[0]
    player.Stage = m.IntMsg[1]
    if m.IntMsg[1] == 1 then
        if not player.Skills:ContainsKey("sha") then
            player:AddSkill("sha")
        end
        player.Skills["sha"] = 0
        for k = 0, player.TempSkill.Count - 1 do
            if player.Skills:ContainsKey(player.TempSkill[k]) then
                player.Skills[player.TempSkill[k]] = 0
            end
        end
    end
end

-- 21 a seat's clock: ints seat, seconds (0 stops it)
handlers[21] = function(m)
    local player, seconds = Seat(m.IntMsg[0]), m.IntMsg[1]
    if seconds > 0 then
        player:SetClock(seconds)
    else
        player:StopClock(false)
    end
end

-- 22 cards drawn: ints seat, then (id, suit, number) of each; strings their names. My cards
-- join my hand; another seat's show face down (up for a teammate).
handlers[22] = function(m)
    local player = Seat(m.IntMsg[0])
    local cards = CardList(m, 1, 0)
    for k, card in ipairs(cards) do
        player:StartCoroutine(player:Draw(card, k == #cards, false))
    end
end

-- 23 cards leave a seat for the middle: ints seat, how (-1 used, -2 played out, -3 discarded,
-- -4 shown, -7 put in the pile, -8 judged, -9 face down), the ids, then -1 and the targets (a
-- line to each); strings the card they count as (may be left out). My sha used in my turn counts.
handlers[23] = function(m)
    local i, room = m.IntMsg, CS.Room.Instance
    local player, mode = Seat(i[0]), i[1]
    local convert = m.StrMsg.Count > 0 and m.StrMsg[0] ~= "" and m.StrMsg[0] or nil
    local k = 2
    while k < i.Count and i[k] ~= -1 do
        local id = i[k]
        local card, area = player:GetCardInfo(id)
        if card ~= nil and (convert or card.ConvertName) == "sha" and mode == -1 and player == room.Self
            and room.NowSeat == room.SeatId and player.Skills:ContainsKey("sha") then
            player.Skills["sha"] = player.Skills["sha"] + 1
        end
        if area == player.EquipCard then
            player:RemoveEquipCard(id)
        end
        player:ProcessCard(id, mode ~= -4, mode, convert)
        if area == player.JudgeCard then
            player:RemoveJudgeCard(id)
        end
        Cards():StartCoroutine(Cards():ClearCard(id))
        k = k + 1
    end
    for t = k + 1, i.Count - 1 do
        player:Line(Seat(i[t]))
    end
end

-- 24 a card taken from one seat by another: ints to seat, from seat, card id, shown (1)
handlers[24] = function(m)
    local i = m.IntMsg
    local to = Seat(i[0])
    to:StartCoroutine(to:Gain(Seat(i[1]), i[2], true, i[3] == 1))
end

-- 25 hurt: ints seat, HP after, nature (0, 1 thunder, 2 fire), lost (1: HP lost, not damage)
handlers[25] = function(m)
    local i = m.IntMsg
    Seat(i[0]):Hurt(i[1], i[3] == 1, i[2])
end

-- 26 healed: ints seat, HP after
handlers[26] = function(m) Seat(m.IntMsg[0]):Heal(m.IntMsg[1]) end

-- 27 dead: ints seat; strings the identity shown (may be left out)
handlers[27] = function(m)
    local player = Seat(m.IntMsg[0])
    player:Dead()
    if m.StrMsg.Count > 0 then
        player:SetIdentity(m.StrMsg[0], true)
    end
end

-- 28 equipment put on: ints seat, id, suit, number; strings the card
handlers[28] = function(m) Seat(m.IntMsg[0]):AddEquipCard(CardList(m, 1, 0)[1]) end

-- 29 a delayed trick in a seat's judge area: ints seat, id, suit, number; strings the card, the
-- trick it counts as (may be left out)
handlers[29] = function(m)
    local s = m.StrMsg
    Seat(m.IntMsg[0]):AddJudgeCard(CardList(m, 1, 0)[1], s.Count > 1 and s[1] or s[0])
end

-- 30 a buff: ints seat, its numbers (none: the buff ends); strings the buff
handlers[30] = function(m)
    local i, player = m.IntMsg, Seat(m.IntMsg[0])
    if i.Count == 1 then
        player:RemoveBuff(m.StrMsg[0])
        return
    end
    local nums = {}
    for k = 1, i.Count - 1 do
        table.insert(nums, i[k])
    end
    player:SetBuff(m.StrMsg[0], nums)
end

-- 31 a skill gained (1) or lost (0): ints seat, gained; strings the skill
handlers[31] = function(m)
    local player, name = Seat(m.IntMsg[0]), m.StrMsg[0]
    if m.IntMsg[1] == 1 then
        if not player.Skills:ContainsKey(name) then
            player.TempSkill:Add(name)
            player:AddSkill(name)
        end
    elseif player.Skills:ContainsKey(name) then
        player:RemoveSkill(name)
        player.TempSkill:Remove(name)
    end
end

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/run: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
