-- The Login scene's glue.

-- Shows a short message in the Login screen's tip.
function Tip(text)
    local login = CS.GaldeTro.Scene.SystemLogin.Instance
    login.m_TipText.text = text
    login.m_Tip:SetActive(true)
    CS.UnityEngine.Debug.Log("Tip: " .. text)
end
