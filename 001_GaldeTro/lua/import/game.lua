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
    sha = "杀", sha_info = "每回合可用一次，指向攻击范围内一名角色；对方不出【闪】就受1点伤害。",
    huosha = "火杀", huosha_info = "带火焰伤害的【杀】。", leisha = "雷杀", leisha_info = "带雷电伤害的【杀】。",
    cisha = "刺杀", cisha_info = "一种【杀】：目标出【闪】时还得多弃一张手牌才算挡下。",
    shan = "闪", shan_info = "用来挡下一张【杀】。",
    tao = "桃", tao_info = "受伤时回复1点体力；也可给濒死的角色回复1点。",
    jiu = "酒", jiu_info = "本回合下一张【杀】多造成1点伤害；濒死时用则回复1点体力。", jiu_simple = "酒",
    wuzhongshengyou = "无中生有", wuzhongshengyou_info = "从牌堆拿两张牌。",
    guohechaiqiao = "过河拆桥", guohechaiqiao_info = "拆掉另一名角色手牌、装备或判定区中的一张牌。",
    shunshouqianyang = "顺手牵羊", shunshouqianyang_info = "从距离1内的一名角色手牌、装备或判定区中拿走一张牌。",
    juedou = "决斗", juedou_info = "与另一名角色轮流出【杀】，先出不了的一方受对方1点伤害。",
    huogong = "火攻", huogong_info = "目标亮一张手牌，你若弃掉一张同花色手牌，就对其造成1点火焰伤害。",
    nanmanruqin = "南蛮入侵", nanmanruqin_info = "其他每名角色都要出一张【杀】，不出者受1点伤害。",
    wanjianqifa = "万箭齐发", wanjianqifa_info = "其他每名角色都要出一张【闪】，不出者受1点伤害。",
    taoyuanjieyi = "桃园结义", taoyuanjieyi_info = "每名角色各回复1点体力。",
    wugufengdeng = "五谷丰登", wugufengdeng_info = "翻开牌堆顶与角色数相同的牌，每人挑走一张。",
    tiesuolianhuan = "铁索连环", tiesuolianhuan_info = "把一至两名角色连上或解开铁索；也可弃掉它换摸一张牌。",
    wuxiekeji = "无懈可击", wuxiekeji_info = "让一张锦囊对一名角色不起作用。",
    lebusishu = "乐不思蜀", lebusishu_info = "判定出红桃以外的花色时，跳过出牌阶段。",
    bingliangcunduan = "兵粮寸断", bingliangcunduan_info = "判定出梅花以外的花色时，跳过摸牌阶段。",
    shandian = "闪电", shandian_info = "判定出黑桃2~9时受3点雷电伤害，否则传给下家。",
    zhugeliannu = "诸葛连弩", zhugeliannu_info = "攻击范围1；【杀】想出几张就出几张。",
    qinggangjian = "青釭剑", qinggangjian_info = "攻击范围2；你的【杀】不受目标防具影响。",
    qinglongyanyuedao = "青龙偃月刀", qinglongyanyuedao_info = "攻击范围3；【杀】被【闪】挡下时，可接着再出一张【杀】。",
    baguazhen = "八卦阵", baguazhen_info = "要出【闪】时可先判定，判出红色就算出了【闪】。",
    renwangdun = "仁王盾", renwangdun_info = "黑色【杀】伤不到你。",
    dilu = "的卢", dilu_info = "别人算到你的距离+1。",
    chitu = "赤兔", chitu_info = "你算到别人的距离-1。",
    muniuliuma = "木牛流马", muniuliuma_info = "每回合一次，可把一张手牌藏到这张牌下面。",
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
