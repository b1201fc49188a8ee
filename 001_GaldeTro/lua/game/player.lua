-- The players' rules that Room reads: attack range, distance, which cards can be used now and at
-- whom, and the card overrides (targets, auto targets, suit).
local CS = CS

local function Card(name)
    local list = CS.CardManager.Instance.GameCardList
    if name ~= nil and list:ContainsKey(name) then
        return list[name]
    end
end

-- What the card in an equipment slot adds (slot 1 the weapon's atkRange, 3 and 4 the horses' range).
local function Equip(player, slot, field)
    local info = player.EquipCard[slot - 1]
    local card = info and Card(info.ConvertName or info.Name)
    return card and card[field] or 0
end

-- How many seats in the game lie onward from one player to another.
local function Steps(from, to)
    local n, p = 0, from
    repeat
        p = p:Next()
        n = n + 1
    until p == nil or p == to or n > 8
    return n
end

-- How often a card was used this turn (the turn counts it in Player.Skills under the card's name).
local function Used(player, name)
    return player.Skills:ContainsKey(name) and player.Skills[name] or 0
end

function GetAtkRange(player)
    return 1 + Equip(player, 1, "atkRange")
end

function GetRange(from, to)
    if from == to then
        return 0
    end
    return math.max(1, math.min(Steps(from, to), Steps(to, from)) + Equip(to, 3, "range") + Equip(from, 4, "range"))
end

function InAtkRange(from, to)
    return from ~= to and GetRange(from, to) <= GetAtkRange(from)
end

-- The cards used on oneself, and those that may also take oneself among others.
local OnSelf = { tao = true, jiu = true, wuzhongshengyou = true, shandian = true }
local AlsoSelf = { tiesuolianhuan = true, taoyuanjieyi = true, wugufengdeng = true }

local function CanTarget(name, card, self, target, limit)
    if card.type == CS.CardType.Equip or OnSelf[name] then
        return target == self
    end
    if card.limit == CS.RangeLimit.AtkRange then
        return target ~= self and (not limit or InAtkRange(self, target))
    end
    if card.limit == CS.RangeLimit.Range1 then
        return target ~= self and GetRange(self, target) <= 1
    end
    if name == "huogong" then
        return target.HandCard.Count > 0
    end
    return target ~= self or AlsoSelf[name] == true
end

-- With a target: may the card be used at it. Without: may it be used now; when cards are asked
-- for, those named (msg/run keeps them in Asked), in my play phase shan and wuxiekeji are not,
-- tao needs a lost HP and sha is once a turn (limit) unless a zhugeliannu is held.
function CanUse(param)
    local name, self = param.cardname, CS.Room.Instance.Self
    local card = Card(name)
    if card == nil then
        return false
    end
    if param.target ~= nil then
        return CanTarget(name, card, self, param.target, param.limit)
    end
    if Asked ~= nil then
        return Asked[name] == true
    end
    if CS.SystemGame.Instance.Period == CS.Period.OutCard then
        return true
    end
    if name == "shan" or name == "wuxiekeji" then
        return false
    end
    if name == "tao" then
        return self.HP < self.MaxHP
    end
    if name == "sha" and param.limit and Used(self, "sha") >= 1 then
        local weapon = self.EquipCard[0]
        return weapon ~= nil and weapon.Name == "zhugeliannu"
    end
    return true
end

function OverrideCardAuto(name)
    local card = Card(name)
    return card ~= nil and card.auto
end

function OverrideCardTargetNum(param)
    local card = Card(param.cardname)
    return card and card.targetNum or 0
end

-- A card's suit as its holder sees it: hongyan turns spades into hearts.
function OverrideCardSuit(player, card)
    local suit = card.Info.Suit
    if suit == CS.Suit.Spade and player ~= nil and player:HasSkill("hongyan", false) then
        return CS.Suit.Heart
    end
    return suit
end

function OverrideCard(player, card)
end
