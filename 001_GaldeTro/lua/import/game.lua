-- The Game scene's per-scene glue, run again at every scene change (Core.LoadScene). Room.Start
-- calls SetPlayer with my seat's player: it fills the scene's card table (CardManager.GameCardList)
-- and the cards' names and buffs.
local CS = CS
local CardType, RangeLimit = CS.CardType, CS.RangeLimit

local function Any(player)
    return true
end

-- name = { type, subtype, targets (-1: chosen for the player), range limit of the target, fields }
-- fields: auto (the targets are chosen for the player), range (a horse), atkRange (a weapon's
-- attack range beyond 1), rechange (may be recast), damage (a damage card)
local Cards = {
    sha = { CardType.Basic, 0, 1, RangeLimit.AtkRange, { damage = true } },
    shan = { CardType.Basic, 0, 0 },
    tao = { CardType.Basic, 0, -1, nil, { auto = true } },
    jiu = { CardType.Basic, 0, -1, nil, { auto = true } },
    wuzhongshengyou = { CardType.Trick, 0, -1, nil, { auto = true } },
    guohechaiqiao = { CardType.Trick, 0, 1 },
    shunshouqianyang = { CardType.Trick, 0, 1, RangeLimit.Range1 },
    juedou = { CardType.Trick, 0, 1, nil, { damage = true } },
    huogong = { CardType.Trick, 0, 1, nil, { damage = true } },
    nanmanruqin = { CardType.Trick, 0, -1, nil, { auto = true, damage = true } },
    wanjianqifa = { CardType.Trick, 0, -1, nil, { auto = true, damage = true } },
    taoyuanjieyi = { CardType.Trick, 0, -1, nil, { auto = true } },
    wugufengdeng = { CardType.Trick, 0, -1, nil, { auto = true } },
    tiesuolianhuan = { CardType.Trick, 0, 2, nil, { rechange = true } },
    wuxiekeji = { CardType.Trick, 0, 0 },
    lebusishu = { CardType.Delay, 0, 1 },
    bingliangcunduan = { CardType.Delay, 0, 1, RangeLimit.Range1 },
    shandian = { CardType.Delay, 0, -1, nil, { auto = true } },
    zhugeliannu = { CardType.Equip, 1, -1, nil, { auto = true } },
    qinggangjian = { CardType.Equip, 1, -1, nil, { auto = true, atkRange = 1 } },
    qinglongyanyuedao = { CardType.Equip, 1, -1, nil, { auto = true, atkRange = 2 } },
    baguazhen = { CardType.Equip, 2, -1, nil, { auto = true } },
    renwangdun = { CardType.Equip, 2, -1, nil, { auto = true } },
    dilu = { CardType.Equip, 3, -1, nil, { auto = true, range = 1 } },
    chitu = { CardType.Equip, 4, -1, nil, { auto = true, range = -1 } },
    muniuliuma = { CardType.Equip, 5, -1, nil, { auto = true } },
}

local Trans = {
    sha = "杀", sha_info = "出牌阶段限一次，对攻击范围内的一名角色使用，其须使用一张【闪】，否则受到1点伤害。",
    huosha = "火杀", huosha_info = "火焰伤害的【杀】。", leisha = "雷杀", leisha_info = "雷电伤害的【杀】。",
    cisha = "刺杀", cisha_info = "目标须额外弃置一张手牌才能用【闪】抵消的【杀】。",
    shan = "闪", shan_info = "抵消一张【杀】。",
    tao = "桃", tao_info = "回复1点体力；或令一名濒死的角色回复1点体力。",
    jiu = "酒", jiu_info = "本回合下一张【杀】伤害+1；或濒死时回复1点体力。", jiu_simple = "酒",
    wuzhongshengyou = "无中生有", wuzhongshengyou_info = "摸两张牌。",
    guohechaiqiao = "过河拆桥", guohechaiqiao_info = "弃置一名其他角色区域里的一张牌。",
    shunshouqianyang = "顺手牵羊", shunshouqianyang_info = "获得距离为1的一名角色区域里的一张牌。",
    juedou = "决斗", juedou_info = "与一名其他角色轮流打出【杀】，首先不打出的一方受到另一方的1点伤害。",
    huogong = "火攻", huogong_info = "目标展示一张手牌，你弃置一张同花色手牌对其造成1点火焰伤害。",
    nanmanruqin = "南蛮入侵", nanmanruqin_info = "所有其他角色须打出一张【杀】，否则受到1点伤害。",
    wanjianqifa = "万箭齐发", wanjianqifa_info = "所有其他角色须打出一张【闪】，否则受到1点伤害。",
    taoyuanjieyi = "桃园结义", taoyuanjieyi_info = "所有角色回复1点体力。",
    wugufengdeng = "五谷丰登", wugufengdeng_info = "亮出牌堆顶等于角色数的牌，每名角色获得其中一张。",
    tiesuolianhuan = "铁索连环", tiesuolianhuan_info = "横置或重置一至两名角色；或重铸此牌。",
    wuxiekeji = "无懈可击", wuxiekeji_info = "抵消一张锦囊牌对一名角色的效果。",
    lebusishu = "乐不思蜀", lebusishu_info = "判定不为红桃则跳过出牌阶段。",
    bingliangcunduan = "兵粮寸断", bingliangcunduan_info = "判定不为梅花则跳过摸牌阶段。",
    shandian = "闪电", shandian_info = "判定为黑桃2~9则受到3点雷电伤害，否则移至下家。",
    zhugeliannu = "诸葛连弩", zhugeliannu_info = "攻击范围1；出牌阶段使用【杀】无次数限制。",
    qinggangjian = "青釭剑", qinggangjian_info = "攻击范围2；你的【杀】无视目标的防具。",
    qinglongyanyuedao = "青龙偃月刀", qinglongyanyuedao_info = "攻击范围3；【杀】被【闪】抵消后可以再使用一张【杀】。",
    baguazhen = "八卦阵", baguazhen_info = "需要【闪】时可以判定，为红色则视为使用了【闪】。",
    renwangdun = "仁王盾", renwangdun_info = "黑色的【杀】对你无效。",
    dilu = "的卢", dilu_info = "其他角色与你的距离+1。",
    chitu = "赤兔", chitu_info = "你与其他角色的距离-1。",
    muniuliuma = "木牛流马", muniuliuma_info = "出牌阶段限一次，可以将一张手牌置于此牌下。",
    equip = "装备区", judge = "判定区", hand = "手牌",
}

-- The buffs' texts that carry their numbers (msg/run's 30): 酒's is the damage its next sha adds.
local NumTrans = {
    jiu_buff = function(nums) return "酒：本回合下一张【杀】伤害+" .. nums[0] end,
}

-- The buffs whose numbers are card ids, shown in the seat's side panel: false when only the seat
-- and its teammates see the cards (those set face down under 木牛流马).
local CardBuffs = { muniuliuma = false }

function SetPlayer(self)
    local list = CS.CardManager.Instance.GameCardList
    for name, c in pairs(Cards) do
        local card = CS.GameCard()
        local fields = c[5] or {}
        card.type, card.subtype, card.targetNum = c[1], c[2], c[3]
        card.limit = c[4] or RangeLimit.None
        card.auto = fields.auto == true
        card.range = fields.range or 0
        card.atkRange = fields.atkRange or 0
        card.rechange = fields.rechange == true
        card.damageCard = fields.damage == true
        if c[3] ~= 0 then
            card.filter = Any
        end
        list[name] = card
    end
    for k, v in pairs(Trans) do
        CS.GameManager.Trans[k] = v
    end
    for k, v in pairs(NumTrans) do
        CS.GameManager.NumTrans[k] = v
    end
    for k, v in pairs(CardBuffs) do
        CS.HeroManager.Instance.CardBuffTip[k] = v
    end
    self.Name = CS.Data.name
end
