-- The server's Type 9 messages (map mode): each subtype maps to what SingleManager and
-- SingleReference show. A prompt's first int is the op that the player's answer sends back.
local CS = CS
local GameManager = CS.GameManager

local function Map()
    return CS.SingleManager.Instance
end

-- The ints or strings of a message from index first on, as a list.
local function From(list, first)
    local t = {}
    for i = first, list.Count - 1 do
        t[#t + 1] = list[i]
    end
    return t
end

local handlers = {}

-- 1 a speech: ints op, face (negative: narration without a face); strings text
handlers[1] = function(m)
    GameManager.op = m.IntMsg[0]
    Map():Say(m.IntMsg[1], m.StrMsg[0])
end

-- 2 a choice of up to three answers: ints op; strings the answers
handlers[2] = function(m)
    GameManager.op = m.IntMsg[0]
    Map():SelectControl(From(m.StrMsg, 0))
end

-- 3 the map state on entry: ints op, coins, the five equipment ids (weapon, head/shield, body,
-- legs, accessory; 0 empty), then the bag's item ids from slot 1 (slots not given are empty);
-- strings the run's hero, then its skills (up to three)
handlers[3] = function(m)
    local map, i = Map(), m.IntMsg
    GameManager.op = i[0]
    map.SingleReference.CoinText.text = tostring(i[1])
    map.SingleReference.MoneyText.text = tostring(CS.Data.money)
    for type = 1, 5 do
        map:SetEquip(type, i[type + 1])
    end
    for index = 1, 20 do
        map:SetItem(index, index + 6 < i.Count and i[index + 6] or 0)
    end
    local skills = { "", "", "" }
    for k = 1, math.min(3, m.StrMsg.Count - 1) do
        skills[k] = m.StrMsg[k]
    end
    map.Hero = m.StrMsg.Count > 0 and m.StrMsg[0] or ""
    map.Skills = skills
    map.set = true
end

-- 4 equipment changed: ints type, id (0 empty), for each slot that changed
handlers[4] = function(m)
    for k = 0, m.IntMsg.Count - 2, 2 do
        Map():SetEquip(m.IntMsg[k], m.IntMsg[k + 1])
    end
end

-- 5 the bag changed: ints slot (1 to 20), id (0 empty), for each slot that changed
handlers[5] = function(m)
    for k = 0, m.IntMsg.Count - 2, 2 do
        Map():SetItem(m.IntMsg[k], m.IntMsg[k + 1])
    end
end

-- 6 the NPCs: ints place, NPC id (game/item NPCList; 0 hides the NPC), for each place
handlers[6] = function(m) Map().SingleReference:SetNPC(From(m.IntMsg, 0)) end
-- 7 an NPC is gone: ints place
handlers[7] = function(m) Map().SingleReference:NPCGone(m.IntMsg[0]) end

-- 8 a shop: ints op, then item id and price of each of the three goods
handlers[8] = function(m)
    local i = m.IntMsg
    GameManager.op = i[0]
    Map():SetShop(i[1], i[2], i[3], i[4], i[5], i[6])
end

-- 9 a prize: ints coins, then up to three item ids (0 none); strings tip
handlers[9] = function(m)
    local i = m.IntMsg
    Map():SetPrizeWindow(m.StrMsg[0], i[0], i[1], i[2], i[3])
end

-- 10 choose the run's hero: ints op; strings tip, then the heroes offered
handlers[10] = function(m)
    GameManager.op = m.IntMsg[0]
    Map():ChooseHero(m.StrMsg[0], From(m.StrMsg, 1))
end

-- 11 walk again (closes the speech, the answers, the shop and the hero choice): ints op
handlers[11] = function(m)
    GameManager.op = m.IntMsg[0]
    local ref = Map().SingleReference
    if ref.ChooseHeroWindow.activeSelf then
        ref.ChooseHeroWindow:SetActive(false)
        for k = 0, ref.HeroList.Count - 1 do
            CS.UnityEngine.Object.Destroy(ref.HeroList[k].gameObject)
        end
        ref.HeroList:Clear()
        CS.Player.MapChoose = false
    end
    Map():ActiveOp()
end

-- 12 a fight: the Game scene
handlers[12] = function(m) Map():EnterGame() end
-- 13 a long notice in the tip window: strings text
handlers[13] = function(m) Map():SetTipWindow(m.StrMsg[0]) end
-- 14 the coins: ints coins
handlers[14] = function(m) Map().SingleReference.CoinText.text = tostring(m.IntMsg[0]) end

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/map: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
