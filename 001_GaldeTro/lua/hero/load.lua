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
    jianxiong = "奸雄", jianxiong_info = "你受伤后，可拿走令你受伤的那张牌。",
    hujia = "护驾", hujia_info = "主公技，要出【闪】时，可请其他魏势力角色替你出。",
    fankui = "反馈", fankui_info = "你受伤后，可从伤你的角色那里拿走一张牌。",
    guicai = "鬼才", guicai_info = "任一判定生效前，可用一张手牌换下判定牌。",
    rende = "仁德", rende_info = "出牌时，可把任意张手牌送给另一名角色。",
    jijiang = "激将", jijiang_info = "主公技，要出【杀】时，可请其他蜀势力角色替你出。",
    wusheng = "武圣", wusheng_info = "红色的手牌或装备都能当【杀】用或打出。",
    longdan = "龙胆", longdan_info = "手里的【杀】和【闪】可互相顶替，用或打出皆可。",
    yajiao = "涯角", yajiao_info = "在别人的回合里用或打出手牌时，可亮出牌堆顶一张牌，交给任一角色。",
    guanxing = "观星", guanxing_info = "回合开始时可查看牌堆顶五张牌，随意排回牌堆顶或放到牌堆底。",
    kongcheng = "空城", kongcheng_info = "手牌为空时，【杀】和【决斗】都不能指定你（锁定技）。",
    bazhen = "八阵", bazhen_info = "没装防具时，始终当作装着【八卦阵】（锁定技）。",
    huoji = "火计", huoji_info = "红色手牌能当【火攻】用。",
    zhiheng = "制衡", zhiheng_info = "每回合一次，出牌时弃掉任意张牌，再摸回同样多张。",
    jiuyuan = "救援", jiuyuan_info = "主公技，其他吴势力角色给你用【桃】时，你多回复1点体力（锁定技）。",
    yingzi = "英姿", yingzi_info = "每次摸牌阶段都可多拿一张牌。",
    fanjian = "反间", fanjian_info = "每回合一次：让另一名角色猜一种花色，再拿走你一张手牌亮出；花色猜错，你对其造成1点伤害。",
    tianxiang = "天香", tianxiang_info = "将受伤害时，可弃一张红桃手牌，把这次伤害转给另一名角色。",
    hongyan = "红颜", hongyan_info = "你的黑桃牌一律算作红桃（锁定技）。",
    wushuang = "无双", wushuang_info = "你的【杀】要两张【闪】才能挡下；和你【决斗】的人每轮要出两张【杀】（锁定技）。",
    lijian = "离间", lijian_info = "每回合一次，弃一张牌，指定两名男性角色，前者对后者使用一张【决斗】。",
    biyue = "闭月", biyue_info = "回合结束时可摸一张牌。",
    huashen = "化身", huashen_info = "开局随机得到两张武将牌作“化身”，从中挑一个技能拥有。",
    xinsheng = "新生", xinsheng_info = "每受到1点伤害，可再得一张“化身”。",
    huashen_use = "化身技", huashen_use_info = "从“化身”得来的技能。",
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
