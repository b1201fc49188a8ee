-- The server's Type 1 messages (account replies): each subtype maps to what the game shows.
-- Every reply that carries a text in StrMsg[0] shows that text instead of its default tip.
local CS = CS
local GameManager = CS.GameManager
local Data = CS.Data

local function Login()
    return CS.GaldeTro.Scene.SystemLogin.Instance
end

local function Tip(m, text)
    if m.StrMsg.Count > 0 and m.StrMsg[0] ~= "" then
        text = m.StrMsg[0]
    end
    Login().Tip(text)
end

local handlers = {}

-- 1 logged in: ints money, baohe, mint, gem, head; strings name (may be empty), owned heroes...
handlers[1] = function(m)
    Data.Init()
    Data.money = m.IntMsg[0]
    Data.baohe = m.IntMsg[1]
    Data.mint = m.IntMsg[2]
    Data.gem = m.IntMsg[3]
    Data.headId = m.IntMsg[4]
    Data.name = m.StrMsg[0]
    for i = 1, m.StrMsg.Count - 1 do
        Data.Heros:Add(m.StrMsg[i])
    end
    -- A re-login after a reconnect in the Menu or the Game only refreshes the data.
    if GameManager.status < 100 then
        local login = Login()
        GameManager.status = 6
        login.m_ButtonLogin.m_loginWindow.gameObject:SetActive(false)
        login.m_ButtonLogin.m_loginButton.gameObject:SetActive(false)
        login.m_LoginSuccess:SetActive(true)
        -- No name yet: the placeholder, which ButtonLogin.EnterGame takes as "choose a name first".
        login.m_NameText.text = Data.name ~= "" and Data.name or "点击右方自定义id"
        login:SaveAccount()
    end
    GameManager.dataComplete = true
end

-- 2 login refused
handlers[2] = function(m) Tip(m, "账号或密码错误") end
-- 3 verification mail sent
handlers[3] = function(m) Tip(m, "验证码已发送，请查收邮件") end
-- 4 registered
handlers[4] = function(m) Tip(m, "注册成功，请登录") end
-- 5 password changed
handlers[5] = function(m) Tip(m, "密码修改成功") end

-- 6 account found: strings account
handlers[6] = function(m)
    Login().m_ButtonLogin.m_findAccount.text = m.StrMsg[0]
    Login().Tip("您的账号是 " .. m.StrMsg[0])
end

-- 7 password recovered
handlers[7] = function(m) Tip(m, "密码已重置，请用新密码登录") end

-- 8 name chosen: strings name
handlers[8] = function(m)
    Data.name = m.StrMsg[0]
    local login = Login()
    login.m_NameText.text = m.StrMsg[0]
    login.m_ButtonLogin:CloseRenameWindow()
    login.Tip("改名成功")
end

-- 10 a request refused: strings reason
handlers[10] = function(m) Tip(m, "请求失败") end

-- 11 reply to the menu's first request (1,11): ints money, baohe
handlers[11] = function(m) CS.SystemMenu.Instance:SetMoney(m.IntMsg[0], m.IntMsg[1]) end
-- 12 reply to the menu's second request (1,12): ints mint, gem
handlers[12] = function(m) CS.SystemMenu.Instance:SetItem(m.IntMsg[0], m.IntMsg[1]) end

function HandleMsg(m)
    local handle = handlers[m.SubType]
    if handle == nil then
        CS.UnityEngine.Debug.Log("msg/system: no handler for subtype " .. m.SubType)
        return
    end
    handle(m)
end
