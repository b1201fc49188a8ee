-- The map mode's tables (SingleReference.Awake): the items of the shop, the equipment and the bag,
-- and the looks of the NPCs.

-- id = { name, info, type (1 weapon, 2 head/shield, 3 body, 4 legs, 5 accessory) }; the icon is
-- img/item/<id>
ItemList = {
    [1] = { name = "铁剑", info = "装上后攻击范围+1。", type = 1 },
    [2] = { name = "青釭剑", info = "攻击范围+2，【杀】不受防具影响。", type = 1 },
    [3] = { name = "皮盔", info = "戴上后体力上限+1。", type = 2 },
    [4] = { name = "藤牌", info = "没有属性的【杀】伤不到你。", type = 2 },
    [5] = { name = "布衣", info = "穿上后防御+1。", type = 3 },
    [6] = { name = "铁甲", info = "防御+2，但火焰伤害对你+1。", type = 3 },
    [7] = { name = "草鞋", info = "别人算到你的距离+1。", type = 4 },
    [8] = { name = "战靴", info = "你算到别人的距离-1。", type = 4 },
    [9] = { name = "玉佩", info = "每个回合开头回复1点体力。", type = 5 },
    [10] = { name = "虎符", info = "每回合可多用一张【杀】。", type = 5 },
}

-- id = "sheet_frame_name": the NPC's look is frame <frame> of img/map/actor<sheet>
NPCList = {
    [1] = "2_1_村长",
    [2] = "2_49_商人",
    [3] = "3_1_山贼",
    [4] = "3_52_神秘人",
}
