-- The server's Type 5 messages (in-game state): each subtype maps to what the game shows.
local CS = CS

local function Game()
    return CS.SystemGame.Instance
end

local function Seat(seat)
    return CS.Room.Instance.PlayerList[seat]
end

local handlers = {}

-- 1 the table: ints layout (SystemGame.CreateLayout: 1/2 2v2, 3/4/5 DouDiZhu, 6 identity of 5,
-- 10 challenge, 15..21 2 to 8 players, 31/32 2v2 acting for the seat across), my seat, then the
-- seats of my teammates
handlers[1] = function(m)
    local room, i = CS.Room.Instance, m.IntMsg
    room.layout = i[0]
    room.SeatId = i[1]
    room.Self.SeatId = i[1]
    room.Teammates:Clear()
    for k = 2, i.Count - 1 do
        room.Teammates:Add(i[k])
    end
    Game():CreateLayout(i[0])
end

-- 2 a seat: ints seat, HP, max HP, skin (0 the hero's own), dead (1); strings the player's name,
-- the hero (empty: none yet), a second hero. The seat takes its heroes' skills.
handlers[2] = function(m)
    local i, s = m.IntMsg, m.StrMsg
    local player = Seat(i[0])
    player.Name = s[0]
    if s.Count > 1 and s[1] ~= "" then
        player:SetHero(s[1])
        if s.Count > 2 then
            Game():SetDoubleHero(i[0], s[1], s[2])
        end
        for k = 1, s.Count - 1 do
            local skills = CS.HeroManager.Instance.HeroList[s[k]].Skill
            for n = 0, skills.Length - 1 do
                if not player.Skills:ContainsKey(skills[n]) then
                    player.TempSkill:Add(skills[n])
                    player:AddSkill(skills[n])
                end
            end
        end
    end
    player.MaxHP = i[2]
    player.HP = i[1]
    if i[3] ~= 0 then
        player:SetSkin(i[3])
    end
    if i[4] == 1 and not player.IsDead then
        player:Dead()
    end
end

-- 3 an identity: ints seat; strings zhu, zhong, fan, nei, or none (unknown: a click guesses it)
handlers[3] = function(m) Seat(m.IntMsg[0]):SetIdentity(m.StrMsg[0], true) end

-- 4 choose a hero: ints op, seconds, a second hero shown (1, the teammate's), a second row (1,
-- the teammate's heroes, to recommend), shared choice (1), how many heroes are mine; strings the
-- tip, my heroes, then the teammate's
handlers[4] = function(m)
    local i, s = m.IntMsg, m.StrMsg
    CS.GameManager.op = i[0]
    CS.Room.Instance.ChooseShare = i[4] == 1
    Game():InitChooseHeroWindow(i[2] == 1, i[3] == 1, i[1])
    local mine, other = {}, {}
    for k = 1, s.Count - 1 do
        table.insert(k <= i[5] and mine or other, s[k])
    end
    Game():SetChooseHeroList(mine, false, s[0])
    if #other > 0 then
        Game():SetChooseHeroList(other, true, s[0])
    end
end

-- 5 a tip on an offered hero (such as 推荐, a teammate's recommendation): strings hero, tip
handlers[5] = function(m) Game():SetChooseHero(m.StrMsg[0], m.StrMsg[1]) end

-- 6 a hero prepared: ints whose (0 mine, which the confirm then sends; 1 the teammate's);
-- strings hero
handlers[6] = function(m)
    local r, hero = Game().Reference, m.StrMsg[0]
    local mine = m.IntMsg[0] == 0
    local shown = mine and r.ChooseHeroMe or r.ChooseHeroOther
    shown.gameObject:SetActive(true)
    shown:SetHero(hero)
    Game():SetChooseHero(hero, mine and "已预选" or "队友预选")
    if mine then
        r.ChooseHeroConfirmButton.interactable = true
    end
end

-- 7 the hero choice is over
handlers[7] = function(m) Game():ChooseHeroEnd() end
-- 8 the clock: ints seconds since the start
handlers[8] = function(m) Game():SetTime(m.IntMsg[0]) end
-- 9 the cards left in the pile: ints number
handlers[9] = function(m) Game().PileNum = m.IntMsg[0] end
-- 10 the round: ints number
handlers[10] = function(m) Game().RoundNum = m.IntMsg[0] end
-- 11 a chat line: ints seat; strings text
handlers[11] = function(m) Game():SetChatMsg(m.IntMsg[0], m.StrMsg[0]) end
-- 12 a skin changed: ints seat, skin
handlers[12] = function(m) Seat(m.IntMsg[0]):SetSkin(m.IntMsg[1]) end
-- 13 an egg (1) or a flower (0) thrown: ints from seat, at seat, egg
handlers[13] = function(m) Game():ThrowAnim(Seat(m.IntMsg[0]), Seat(m.IntMsg[1]), m.IntMsg[2] == 1) end
-- 14 a short notice: strings text
handlers[14] = function(m) Game():Alert(m.StrMsg[0]) end
-- 15 a long notice in the tip window: strings text
handlers[15] = function(m) Game():SetTipWindow(m.StrMsg[0]) end
-- 16 a line of the game's log (-<pN>- names seat N, -<cNAME>- a card, -<sNAME>- a skill): strings text
handlers[16] = function(m) CS.ExtraInfoWindow.Instance:AddLine(m.StrMsg[0]) end
-- 17 the game is over: back to the Menu
handlers[17] = function(m) Game():GameOver() end
-- 18 the game of the map is over: back to the map
handlers[18] = function(m) Game():ZhengZhanEnd() end

-- 19 a pin-dian: ints left seat, its card, right seat, its card; strings label
handlers[19] = function(m)
    local i = m.IntMsg
    Game():OpenPinDianWindow(i[0], i[1], i[2], i[3], m.StrMsg[0])
end

-- 20 a judge of a seat's card: ints seat, card; strings label, the card it counts as (empty: itself)
handlers[20] = function(m)
    local player, id, s = Seat(m.IntMsg[0]), m.IntMsg[1], m.StrMsg
    local convert = s.Count > 1 and s[1] ~= "" and s[1] or player:GetCardInfo(id).Name
    Game():OpenJudgeWindow(player, s[0], id, convert)
end

-- 21 the judge's result: ints mode (1: a judge without a card, on its own window), card id,
-- suit, number; strings animation (JudgeSuccess, JudgeFail, ...), card
handlers[21] = function(m)
    local game, i, s = Game(), m.IntMsg, m.StrMsg
    local card = CS.CardInfo(s[1], i[2], i[3])
    card.Id = i[1]
    local shown = i[0] == 1 and game.m_NormalJudgeCard or game.m_JudgeCard
    if i[0] == 1 then
        game.m_CardJudgeObj:SetActive(false)
        game.m_NormalJudgeObj:SetActive(true)
        game.m_JudgeWindow:SetActive(true)
    end
    shown.Info = card
    shown.gameObject:SetActive(true)
    game:SetJudgeAnim(CS.AnimType[s[0]], i[0])
end

-- 22 the judge (and pin-dian) window closes
handlers[22] = function(m) Game():CloseJudgeWindow() end

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/game: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
