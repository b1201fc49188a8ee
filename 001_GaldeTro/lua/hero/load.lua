-- The heroes: LoadInfo fills HeroManager's catalogue tables and the translations once (HeroInfo
-- InitHeroInfo); LoadHero fills HeroManager.HeroList and the scene's SkillManager.SkillList, and
-- runs at every Menu and Game start, so it only adds what is not there yet.
local CS = CS
local Tier = CS.Tier
local C, B, A, S = Tier.C, Tier.B, Tier.A, Tier.S

-- name = { HP, MaxHP, group, sex, skills, tiers (2v2, DouDiZhu, identity), skins, next form, extra skills }
local Heroes = {
    caocao = { 4, 4, "Wei", "Male", { "jianxiong", "hujia" }, { B, B, A }, { 1, 2 } },
    simayi = { 3, 3, "Wei", "Male", { "fankui", "guicai" }, { A, B, A } },
    liubei = { 4, 4, "Shu", "Male", { "rende", "jijiang" }, { B, C, B }, { 1 } },
    guanyu = { 4, 4, "Shu", "Male", { "wusheng" }, { C, C, C } },
    zhaoyun = { 4, 4, "Shu", "Male", { "longdan" }, { A, B, A }, { 1, 101 }, "jie_zhaoyun" },
    jie_zhaoyun = { 4, 4, "Shu", "Male", { "longdan", "yajiao" }, { S, A, S }, nil, "zhaoyun" },
    zhugeliang = { 3, 3, "Shu", "Male", { "guanxing", "kongcheng" }, { B, A, B } },
    wolong = { 3, 3, "Shu", "Male", { "bazhen", "huoji" } },
    sunquan = { 4, 4, "Wu", "Male", { "zhiheng", "jiuyuan" }, { C, C, B }, { 1001 } },
    zhouyu = { 3, 3, "Wu", "Male", { "yingzi", "fanjian" }, { C, B, C } },
    xiaoqiao = { 3, 3, "Wu", "Female", { "tianxiang", "hongyan" }, { B, B, B } },
    lvbu = { 4, 4, "Qun", "Male", { "wushuang" }, { A, A, A } },
    diaochan = { 3, 3, "Qun", "Female", { "lijian", "biyue" }, { B, B, B } },
    zuoci = { 3, 3, "Qun", "Male", { "huashen", "xinsheng" }, { S, S, S }, nil, nil, { "huashen_use" } },
}

-- A red card (as its holder sees it).
local function Red(card)
    local suit = card.Suit
    return suit == CS.Suit.Heart or suit == CS.Suit.Diamond
end

-- Longdan turns the sha picked into a shan and the shan into a sha.
local function LongDan()
    local picked = CS.SystemGame.Instance.cardCache[0]
    return { CS.CardInfo(picked.ConvertName == "sha" and "shan" or "sha", CS.Suit.None, 0) }
end

-- A skill chosen with a Param chooser (a coroutine of SkillManager): its 确定 ends the choice and
-- sends what was chosen as the skill's use (8,1) op, cards, -1, targets | | "", 0, skill, 0.
-- Pressing the skill again gives up.
local function Choose(name, chooser)
    return function(evt)
        CS.SkillManager.Instance:StartCoroutine(chooser(evt))
        CS.SystemGame.Instance.Options[0].onClick:AddListener(function()
            evt:StopWait()
            CS.CardManager.Instance.Skill = name
            evt:SendUseCardMsg()
            evt:AddSkillCount(name)
        end)
    end
end

-- Rende gives any of my hand cards to another seat.
local function RenDe(evt)
    local param = CS.ChooseParam()
    param.num, param.num2, param.region, param.cancel = 1, 99, "h", false
    param.filter = function(player) return player ~= evt.player end
    return evt:ChooseCardTarget(param)
end

-- Zhiheng discards any of my cards (then the server draws as many).
local function ZhiHeng(evt)
    return evt:Discard(1, 99, "he")
end

-- The skills the heroes hold: the number of their voice lines; a skill with a button (ui) names
-- the periods it is used in and how often a turn (use); one that turns cards into another names
-- that card, the area (region) and number (num) of cards it takes and which (filter).
Skills = {
    jianxiong = { audio = 2 }, hujia = { audio = 2 }, fankui = { audio = 2 }, guicai = { audio = 2 },
    rende = { audio = 2, ui = true, period = { "UseCard" }, content = Choose("rende", RenDe) }, jijiang = { audio = 2 },
    wusheng = { audio = 2, ui = true, period = { "UseCard", "OutCard" }, card = { "sha" }, region = "he", num = 1, filter = Red },
    longdan = { audio = 2, ui = true, period = { "UseCard", "OutCard" }, card = { "sha" }, region = "h", num = 1,
        filter = function(card) return card.ConvertName == "sha" or card.ConvertName == "shan" end, after = LongDan },
    yajiao = { audio = 2 }, guanxing = { audio = 2 }, kongcheng = { audio = 2 }, bazhen = { audio = 2 },
    huoji = { audio = 2, ui = true, period = { "UseCard" }, card = { "huogong" }, region = "h", num = 1, filter = Red },
    zhiheng = { audio = 2, ui = true, period = { "UseCard" }, use = 1, content = Choose("zhiheng", ZhiHeng) }, jiuyuan = { audio = 2 }, yingzi = { audio = 2 },
    fanjian = { audio = 2, ui = true, period = { "UseCard" }, use = 1 }, tianxiang = { audio = 2 }, hongyan = { audio = 1 },
    wushuang = { audio = 2 }, lijian = { audio = 2, ui = true, period = { "UseCard" }, use = 1 }, biyue = { audio = 2 },
    huashen = { audio = 2 }, xinsheng = { audio = 2 }, huashen_use = { audio = 1 },
    -- Not a hero's: Player.Skills counts the sha used in a turn under its name (game/player).
    sha = { audio = 0 },
}

local Trans = {
    caocao = "曹操", simayi = "司马懿", liubei = "刘备", guanyu = "关羽", zhaoyun = "赵云",
    jie_zhaoyun = "<b>界</b>赵云", zhugeliang = "诸葛亮", wolong = "卧龙诸葛亮", sunquan = "孙权",
    zhouyu = "周瑜", xiaoqiao = "小乔", lvbu = "吕布", diaochan = "貂蝉", zuoci = "左慈",
    jianxiong = "奸雄", jianxiong_info = "当你受到伤害后，你可以获得造成此伤害的牌。",
    hujia = "护驾", hujia_info = "主公技，当你需要使用或打出【闪】时，你可以令其他魏势力角色选择是否打出一张【闪】。",
    fankui = "反馈", fankui_info = "当你受到伤害后，你可以获得伤害来源的一张牌。",
    guicai = "鬼才", guicai_info = "当一名角色的判定牌生效前，你可以打出一张手牌代替之。",
    rende = "仁德", rende_info = "出牌阶段，你可以将任意张手牌交给其他角色。",
    jijiang = "激将", jijiang_info = "主公技，当你需要使用或打出【杀】时，你可以令其他蜀势力角色选择是否打出一张【杀】。",
    wusheng = "武圣", wusheng_info = "你可以将一张红色牌当【杀】使用或打出。",
    longdan = "龙胆", longdan_info = "你可以将一张【杀】当【闪】、【闪】当【杀】使用或打出。",
    yajiao = "涯角", yajiao_info = "当你于回合外使用或打出手牌时，你可以展示牌堆顶的一张牌并交给一名角色。",
    guanxing = "观星", guanxing_info = "准备阶段，你可以观看牌堆顶的五张牌，并以任意顺序置于牌堆顶或牌堆底。",
    kongcheng = "空城", kongcheng_info = "锁定技，若你没有手牌，你不能成为【杀】或【决斗】的目标。",
    bazhen = "八阵", bazhen_info = "锁定技，若你的装备区里没有防具牌，你视为装备着【八卦阵】。",
    huoji = "火计", huoji_info = "你可以将一张红色手牌当【火攻】使用。",
    zhiheng = "制衡", zhiheng_info = "出牌阶段限一次，你可以弃置任意张牌，然后摸等量的牌。",
    jiuyuan = "救援", jiuyuan_info = "主公技，锁定技，其他吴势力角色对你使用的【桃】回复的体力+1。",
    yingzi = "英姿", yingzi_info = "摸牌阶段，你可以多摸一张牌。",
    fanjian = "反间", fanjian_info = "出牌阶段限一次，你可以令一名其他角色选择一种花色，然后获得你的一张手牌并展示之，若此牌花色与其所选的不同，你对其造成1点伤害。",
    tianxiang = "天香", tianxiang_info = "当你受到伤害时，你可以弃置一张红桃手牌，将此伤害转移给一名其他角色。",
    hongyan = "红颜", hongyan_info = "锁定技，你的黑桃牌视为红桃牌。",
    wushuang = "无双", wushuang_info = "锁定技，你使用的【杀】需两张【闪】才能抵消；与你【决斗】的角色每次需打出两张【杀】。",
    lijian = "离间", lijian_info = "出牌阶段限一次，你可以弃置一张牌，令一名男性角色视为对另一名男性角色使用一张【决斗】。",
    biyue = "闭月", biyue_info = "结束阶段，你可以摸一张牌。",
    huashen = "化身", huashen_info = "游戏开始时，你随机获得两张武将牌作为“化身”，并选择其中一个技能获得。",
    xinsheng = "新生", xinsheng_info = "当你受到1点伤害后，你可以获得一张新的“化身”。",
    huashen_use = "化身技", huashen_use_info = "你获得的“化身”技能。",
}

-- Packs: pack -> column -> group -> heroes; PackSort lists each pack, then each column followed
-- by its groups, in the order the tabs show them.
local Packs = {
    { "base", { { "standard", { { "wei", { "caocao", "simayi" } }, { "shu", { "liubei", "guanyu", "zhaoyun", "zhugeliang" } },
        { "wu", { "sunquan", "zhouyu" } }, { "qun", { "lvbu", "diaochan" } } } } } },
    { "mystic", { { "fantasy", { { "huan", { "zuoci" } } } } } },
}
local PackTrans = {
    base = "标准包", standard = "标准", wei = "魏", shu = "蜀", wu = "吴", qun = "群",
    mystic = "幻想包", fantasy = "幻想", huan = "幻",
}

function LoadInfo()
    local hm = CS.HeroManager.Instance
    for k, v in pairs(Trans) do
        CS.GameManager.Trans[k] = v
    end
    for k, v in pairs(PackTrans) do
        hm.PackTrans[k] = v
    end
    for _, pack in ipairs(Packs) do
        local columns = hm:GetEmptyDict2()
        hm.PackSort:Add(pack[1])
        for _, column in ipairs(pack[2]) do
            local groups = hm:GetEmptyDict1()
            hm.PackSort:Add(column[1])
            for _, group in ipairs(column[2]) do
                local heroes = hm:GetEmptyList()
                hm.PackSort:Add(group[1])
                for _, hero in ipairs(group[2]) do
                    heroes:Add(hero)
                end
                groups:Add(group[1], heroes)
            end
            columns:Add(column[1], groups)
        end
        hm.PackInfo:Add(pack[1], columns)
    end
    -- The whole Wu group gives Xiao Qiao.
    local wu = hm:GetEmptyDict3()
    wu:Add(2, "xiaoqiao")
    hm.PackCollect:Add("wu", wu)
    local new = hm:GetEmptyList()
    new:Add("zhaoyun")
    new:Add("zuoci")
    hm.NewHero:Add("1.0.1", new)
    local old = hm:GetEmptyList()
    old:Add("caocao")
    old:Add("liubei")
    hm.NewHero:Add("1.0.0", old)
    hm.MultiStatus:Add("zhugeliang", { "wolong" })
    local share = CS.SkinInfo()
    share.hero = "caocao"
    share.skin = 2
    hm.ShareSkin:Add(1001, share)
    local voices = hm:GetEmptyDict1()
    local jianxiong = hm:GetEmptyList()
    jianxiong:Add("jianxiong1")
    voices:Add("jianxiong", jianxiong)
    hm.SpecialSkillPlay:Add("caocao", voices)
    -- Heroes a player must own before banning.
    CS.GameManager.ban = 5
end

function LoadHero()
    local list = CS.HeroManager.Instance.HeroList
    for name, h in pairs(Heroes) do
        if not list:ContainsKey(name) then
            local hero = CS.Hero()
            hero.HP, hero.MaxHP, hero.DEF = h[1], h[2], 0
            hero.Group = CS.Group[h[3]]
            hero.Sex = CS.Sex[h[4]]
            hero.Skill, hero.Tiers, hero.Skin, hero.Next, hero.AddSkill = h[5], h[6], h[7], h[8], h[9]
            list:Add(name, hero)
        end
    end
    local skills = CS.SkillManager.Instance
    if skills ~= nil then
        for name, s in pairs(Skills) do
            if not skills.SkillList:ContainsKey(name) then
                local skill = CS.Skill()
                skill.audio = s.audio
                skill.ui = s.ui == true
                skill.use = s.use or 0
                skill.region, skill.num, skill.cardFilter = s.region, s.num or 0, s.filter
                skill.content = s.content
                if s.period ~= nil then
                    local periods = {}
                    for _, period in ipairs(s.period) do
                        table.insert(periods, CS.Period[period])
                    end
                    skill.period = periods
                end
                if s.card ~= nil then
                    local cards = {}
                    for _, card in ipairs(s.card) do
                        table.insert(cards, CS.CardInfo(card, CS.Suit.None, 0))
                    end
                    skill.card = cards
                end
                if s.after ~= nil then
                    skill.extra = CS.SkillExtra()
                    skill.extra.AfterChoose = s.after
                end
                skills.SkillList:Add(name, skill)
            end
        end
    end
end
