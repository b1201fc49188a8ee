-- The shop's prices: the shop tabs, the hero card's buy button, the skin window and a drawn
-- duplicate's refund read them.

-- Heroes for boxes (宝盒). A hero without an entry costs its highest tier's price (C 20, B 50,
-- A 100); above A only an entry sells it.
DuoBao = { jie_zhaoyun = 300, lvbu = 150 }

-- Rare heroes for gems (北宸钻).
RareHero = { zuoci = 30 }

-- Heroes for money (北宸券).
ZhiShouHero = { guanyu = 500, diaochan = 800 }

-- Skins for mint (宝结), by hero_skin. A skin without an entry is not for sale (liubei_1).
Skin = { caocao_1 = 20, caocao_2 = 40, zhaoyun_1 = 10, zhaoyun_101 = 30 }
