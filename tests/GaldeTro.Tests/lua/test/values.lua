-- Values the tests read through GameManager.GetVar.
Prices = { caocao = 100, liubei = 50 }
Layout = { { x = 1, y = 2 }, CS.UnityEngine.Vector2(3, 4) }
Skills = { "jianxiong", "rende" }

function CardById(id)
    return { Id = id, Name = "sha", Number = id % 13 + 1 }
end

function IsTier(text)
    return CS.GaldeTro.Core.TransTier(CS.Tier.SS) == text
end

function Sync(game)
    game.Period = CS.Period.OutCard
    game:SetTime(110)
    game:SetTime(120)
    return game.GameTime
end

function Broken()
    error("no such card")
end
