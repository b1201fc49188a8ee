/*
 * Two behaviours share this file. SingleReference gathers scene references for a walkable map. Its
 * Awake loads sprites from the "img/map" bundle, fills the slot lists by child name, and walks the
 * Back2 hierarchy. That walk records NPC and blocked-cell positions, relative to Back, in parallel
 * coordinate lists. The NotGo queries test movement against these lists, and NPCGone and SetNPC
 * prune them. ButtonGame holds the match-scene button handlers, reached through its static
 * Instance; it shows and hides windows held by SystemGame.Instance.Reference, largely through its
 * base's OpenWindowButton and WaitTimeButton coroutines, and turns room, chat, surrender and
 * hero-pick actions into messages sent with Core.Send.
 */
using GaldeTro;
using GaldeTro.UI;
using GaldeTro.Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SingleReference : MonoBehaviour
{
    public LeftOp LeftOp;
    public Button RightOp;
    public Camera Camera;
    public Canvas Canvas;
    public Transform ActorMain;
    public Transform OpMain;
    public Transform Back;
    public Image Actor;
    /// <summary>
    /// Filled in Awake with every sub-sprite of the "actor1" asset.
    /// </summary>
    public Sprite[] GoSprite;
    /// <summary>
    /// Filled in Awake by appending the sub-sprites of head1, head2 and head3 in that order, so the
    /// sprites of one asset follow those of the one before.
    /// </summary>
    public List<Sprite> Head;
    /// <summary>
    /// NotGoX and NotGoY are parallel: index i of both is one blocked cell, in canvas-unscaled
    /// units relative to Back.
    /// </summary>
    public List<float> NotGoX;
    public List<float> NotGoY;
    public Transform Back2;
    /// <summary>
    /// NPCX, NPCY, NPCFace and NPC are parallel lists that share one index per NPC. Entries are
    /// only ever appended, so the indices stay aligned.
    /// </summary>
    public List<float> NPCX;
    public List<float> NPCY;
    public List<FaceTo> NPCFace;
    public List<NPC> NPC;
    public Image SayFace;
    public TMPro.TextMeshProUGUI LongText;
    public TMPro.TextMeshProUGUI ShortText;
    public GameObject SelectGroup;
    public GameObject SayObj;
    public List<Button> Controls;
    public TMPro.TextMeshProUGUI MoneyText;
    public TMPro.TextMeshProUGUI CoinText;
    public GameObject PrizeWindow;
    public TMPro.TextMeshProUGUI PrizeTip;
    public List<Image> PrizeList;
    public Transform PrizeListObj;
    public GameObject Mask;
    public Player PlayerPrefab;
    public TMPro.TextMeshProUGUI HeroTip;
    public GameObject ChooseHeroWindow;
    public Transform HeroListObj;
    public List<Player> HeroList;
    public GameObject TipWindow;
    public TMPro.TextMeshProUGUI TipWindowText;
    public RectTransform TipWindowContent;
    public ScrollRect TipWindowSW;
    public Button TipWindowButton;
    public Button SayConfirm;
    /// <summary>
    /// Cell size used by the NotGo range checks; the margins of 5 and 10 and the 2 * PileSize reach
    /// are built on it.
    /// </summary>
    public const int PileSize = 48;
    private const int HeadNum = 3;

    #region Equip
    public Transform EquipParent;
    public Transform ItemParent;
    public Dictionary<short, Item> ItemList;
    public Dictionary<short, string> NPCList;
    public List<Image> Equips;
    public List<Image> Items;
    public Transform EquipWindow;
    public Player EquipPlayer;
    public TMPro.TextMeshProUGUI EquipTitle;
    public TMPro.TextMeshProUGUI EquipTipWindowText;
    public RectTransform EquipTipWindowContent;
    public ScrollRect EquipTipWindowSW;
    #endregion

    #region Shop

    public List<Transform> ShopItems;
    public Transform ShopItemList;
    public TMPro.TextMeshProUGUI[] ShopWindowText;
    public RectTransform[] ShopWindowContent;
    public ScrollRect[] ShopWindowSW;
    public TMPro.TextMeshProUGUI[] ShopItemLable;
    public Button BuyConfirm;
    public Transform ShopWindow;

    #endregion

    #region RongHe
    public ItemSlot RongHe1;
    public ItemSlot RongHe2;
    public Player RongHePlayer;
    public Transform RongHeWindow;
    public Button RongHeButton;
    public List<Image> RongHeItems;
    public Transform RongHeParent;
    public Transform ShopEquipList;
    #endregion
    /// <summary>
    /// Sets up the scene's lookups once. The slot lists are found by child name ("1".."20",
    /// "E1".."E5"), so renaming those children breaks the Find calls.
    /// </summary>
    private void Awake()
    {
        AssetBundle ab = null;
        // The bundle is loaded only if no other scene has cached it yet; it is then always read
        // back from Bundle.data.
        if (!Bundle.data.ContainsKey("img/map"))
        {
            Bundle.AddBundle("img/map");

        }
        ab = Bundle.data["img/map"];
        GoSprite = ab.LoadAssetWithSubAssets<Sprite>("actor1");
        for (int i = 0; i < HeadNum; i++)
        {
            Head.AddRange(ab.LoadAssetWithSubAssets<Sprite>("head" + (i + 1)));
        }



        // Records the NPC and NotGo positions before any movement query can run.
        SetNotGo(Back2);

        for (int i = 0; i < 3; i++)
        {
            // The first three children of SelectGroup become the choice buttons, in child order.
            Controls.Add(SelectGroup.transform.GetChild(i).GetComponent<Button>());
        }

        PrizeList = new List<Image>();
        for (int i = 1; i <= 4; i++)
        {
            PrizeList.Add(PrizeListObj.Find(i.ToString()).GetComponent<Image>());
        }

        Equips = new List<Image>();
        for (int i = 0; i < 5; i++)
        {
            Equips.Add(EquipParent.Find("E" + (i + 1)).GetComponent<Image>());
        }
        Items = new List<Image>();
        for (int i = 0; i < 20; i++)
        {
            Items.Add(ItemParent.Find((i + 1).ToString()).GetComponent<Image>());
            // Each ItemSlot gets its zero-based position as a byte, so child "1" is index 0 and
            // child "20" is index 19. The fusion grid below is numbered the same way.
            ItemParent.Find((i + 1).ToString()).GetComponent<ItemSlot>().Index = (byte)i;

            RongHeItems.Add(RongHeParent.Find((i + 1).ToString()).GetComponent<Image>());
            RongHeParent.Find((i + 1).ToString()).GetComponent<ItemSlot>().Index = (byte)i;
        }
        ShopItems = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            ShopItems.Add(ShopItemList.Find((i + 1).ToString()));
        }
        ItemList = GameManager.GetVar<Dictionary<short, Item>>("game/item", "ItemList");
        NPCList = GameManager.GetVar<Dictionary<short, string>>("game/item", "NPCList");
        // Set last, once every list above is filled.
        GaldeTro.Net.Client.Instance.handleMsg = true;
    }


    /// <summary>
    /// Depth-first walk over parent and all its descendants. Positions are divided by the canvas x
    /// scale on both axes, so they are stored in canvas-local units even when the canvas is scaled.
    /// An object tagged NPC feeds the NPC lists only, not the NotGo lists.
    /// </summary>
    private void SetNotGo(Transform parent)
    {
        if (parent.tag == "NPC")
        {
            NPCX.Add((parent.position.x - Back.position.x) / Canvas.transform.localScale.x);
            NPCY.Add((parent.position.y - Back.position.y) / Canvas.transform.localScale.x);
            NPCFace.Add(parent.GetComponent<NPC>().FaceTo);
            NPC.Add(parent.GetComponent<NPC>());
        }
        else if (parent.tag == "NotGo")
        {
            NotGoX.Add((parent.position.x - Back.position.x) / Canvas.transform.localScale.x);
            NotGoY.Add((parent.position.y - Back.position.y) / Canvas.transform.localScale.x);
        }
        if (parent.childCount == 0)
        {
            return;
        }
        for (int i = 0; i < parent.childCount; i++)
        {

            SetNotGo(parent.GetChild(i));
        }

    }

    /// <summary>
    /// True if any blocked cell lies in the column around x and in the vertical window that
    /// NotGoYHasOne picks for the direction. Example: a cell at (100, 200) with x = 120 passes the
    /// column test (47 &lt; 120 &lt; 153); with up and y = 160 it is blocked because 142 &lt; 160
    /// &lt; 200.
    /// </summary>
    public bool NotGoXHas(float x, float y, bool up)
    {
        for (int i = 0; i < NotGoX.Count; i++)
        {
            if (x > NotGoX[i] - PileSize - 5 && x < NotGoX[i] + PileSize + 5)
            {
                if (NotGoYHasOne(y, i, up))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Mirror of NotGoXHas for horizontal movement. The row test uses the same ±53 band (PileSize +
    /// 5) on y, then NotGoXHasOne checks the side given by left.
    /// </summary>
    public bool NotGoYHas(float y, float x, bool left)
    {
        for (int i = 0; i < NotGoY.Count; i++)
        {
            if (y > NotGoY[i] - PileSize - 5 && y < NotGoY[i] + PileSize + 5)
            {
                if (NotGoXHasOne(x, i, left))
                {
                    return true;
                }
            }
        }
        return false;


    }

    /// <summary>
    /// With left, x must be within 96 units to the right of the cell; otherwise within 96 units to
    /// its left. Both bounds are exclusive, so x equal to the cell's own x never counts.
    /// </summary>
    public bool NotGoXHasOne(float x, int i, bool left)
    {
        if (left && x > NotGoX[i] && x < NotGoX[i] + 2 * PileSize)
        {
            return true;
        }
        if (!left && x < NotGoX[i] && x > NotGoX[i] - 2 * PileSize)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The first argument is compared against NotGoY even though it is named x. The windows are
    /// asymmetric: with up it is the 58 units below the cell, otherwise the 96 units above it.
    /// Example for a cell at y = 200: up blocks 142..200, not-up blocks 200..296, bounds exclusive.
    /// </summary>
    public bool NotGoYHasOne(float x, int i, bool up)
    {
        if (up && x < NotGoY[i] && x > NotGoY[i] - PileSize - 10)
        {
            return true;
        }
        if (!up && x > NotGoY[i] && x < NotGoY[i] + 2 * PileSize)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the first NPC whose Pos matches and frees its blocking cells. Nothing happens if no
    /// NPC matches.
    /// </summary>
    public void NPCGone(int pos)
    {
        for (int i = 0; i < NPC.Count; i++)
        {
            if (NPC[i].Pos == pos)
            {
                NPC[i].gameObject.SetActive(false);
                for (int j = 0; j < NotGoX.Count; j++)
                {
                    // Any blocked cell within 10 units of the NPC's recorded position on both axes
                    // is treated as the NPC's own and removed.
                    if ((NotGoX[j] > NPCX[i] - 10 && NotGoX[j] < NPCX[i] + 10) && (NotGoY[j] > NPCY[i] - 10 && NotGoY[j] < NPCY[i] + 10))
                    {
                        NotGoX.RemoveAt(j);
                        NotGoY.RemoveAt(j);
                        // RemoveAt shifts the next cell into slot j, so j is stepped back to test
                        // that cell too.
                        j--;
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// arr holds (Pos, id) pairs, so its length must be even, or arr[i + 1] throws. An id of 0
    /// hides that NPC and frees its cells the same way NPCGone does; any other id is stored as its
    /// NpcId. Example: {3, 0, 5, 12} hides the NPC at Pos 3 and gives the one at Pos 5 the NpcId
    /// 12.
    /// </summary>
    public void SetNPC(int[] arr)
    {

        for (int i = 0; i < arr.Length; i += 2)
        {
            for (int j = 0; j < NPC.Count; j++)
            {
                if (NPC[j].Pos == arr[i])
                {
                    if (arr[i + 1] == 0)
                    {
                        NPC[j].gameObject.SetActive(false);
                        for (int k = 0; k < NotGoX.Count; k++)
                        {
                            if ((NotGoX[k] > NPCX[j] - 10 && NotGoX[k] < NPCX[j] + 10) && (NotGoY[k] > NPCY[j] - 10 && NotGoY[k] < NPCY[j] + 10))
                            {
                                NotGoX.RemoveAt(k);
                                NotGoY.RemoveAt(k);
                                k--;
                            }
                        }
                    }
                    else
                    {
                        NPC[j].NpcId = arr[i + 1];
                    }

                    // Only the first NPC with a matching Pos is updated for each pair.
                    break;
                }
            }

        }
    }
}
public class ButtonGame : ButtonCore
{
    public int roomId;
    public GameMode Mode;
    public Tier tier;
    private GameWindow nowWindow;
    /// <summary>
    /// Setting this also enables m_OpenWindow only while a window is stored, so the reopen button
    /// is greyed out whenever there is nothing to reopen.
    /// </summary>
    public GameWindow NowWindow
    {
        get
        {
            return nowWindow;
        }
        set
        {
            nowWindow = value;
            if (nowWindow == null)
            {
                m_OpenWindow.interactable = false;
            }
            else
            {
                m_OpenWindow.interactable = true;
            }
        }
    }
    public Button m_OpenWindow;
    public Transform m_ExtraInfoWindow;
    public GameObject m_RecordWindow;
    public LineRenderer LineRenderer;

    public static ButtonGame Instance;
    private Coroutine OpenExtraInfoAnim;
    /// <summary>
    /// Read again on every access from SystemGame.Instance, so it reflects whatever reference that
    /// singleton holds at the time.
    /// </summary>
    private ReferenceGame Reference
    {
        get
        {
            return SystemGame.Instance.Reference;
        }
    }
    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        NowWindow = null;
    }
    /// <summary>
    /// Requires NowWindow to be set. After showing it, the property is cleared, which disables the
    /// reopen button again.
    /// </summary>
    public void OpenNowWindow()
    {
        NowWindow.gameObject.SetActive(true);
        NowWindow = null;
    }
    /// <summary>
    /// The stored window is hidden here only when it has no exit animation. The judge window, the
    /// point-compare window and any pending card choice are reset even when no window was stored.
    /// </summary>
    public void CloseNowWindow()
    {
        if (NowWindow != null)
        {
            if (!NowWindow.ExitAnim)
            {
                NowWindow.gameObject.SetActive(false);
            }
            NowWindow = null;
        }

        SystemGame.Instance.m_JudgeWindow.SetActive(false);
        SystemGame.Instance.Reference.PinDianWindow.SetActive(false);
        Window.Instance.CancelChooseCard();
    }
    public void TouXiang()
    {

        Core.Send(Core.CreateMessage(MessageCategory.PLAY, MessageType.TIMEIO_BREAK_DOWN));
        Reference.TouXiangConfirmWindow.gameObject.SetActive(false);
    }

    public void OpenEggWindow()
    {
        Reference.EggWindow.SetActive(true);
        SystemGame.Instance.IsEgg = true;
    }

    #region 游戏菜单

    public void OpenSettingWindow()
    {
        // The callback works out whether surrender is allowed. Any living teammate, or a game time
        // under 120, disables the button. When both apply, the time message is written last, so it
        // is the tip shown.
        StartCoroutine(OpenWindowButton(Reference.GameSettingButton, Reference.GameSettingWindow, "main/button2", () =>
        {
            bool canSurrender = true;
            foreach (var id in Room.Instance.Teammates)
            {
                if (!Room.Instance.PlayerList[id].IsDead)
                {
                    Reference.TouXiangTip.text = "全部队友阵亡后才可投降";
                    canSurrender = false;
                }
            }
            if (SystemGame.Instance.GameTime < 120)
            {
                Reference.TouXiangTip.text = "游戏时长大于2分钟才可投降";
                canSurrender = false;
            }
            if (canSurrender)
            {
                Reference.TouXiangTip.text = "";
            }
            Reference.TouXiangButton.interactable = canSurrender;
        }, false));
    }
    public void CloseSettingWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseSettingButton, Reference.GameSettingWindow, "main/button1", () =>
        {

        }, true));
    }
    public void OpenTouXiangConfirmWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.GameSettingButton, Reference.TouXiangConfirmWindow, "main/button2", () =>
        {

        }, false));
    }
    public void CloseTouXiangConfirmWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseSettingButton, Reference.TouXiangConfirmWindow, "main/button1", () =>
        {

        }, true));
    }
    #endregion
    #region Menu

    public void CreateRoom()
    {
        // The payload order is mode, first-help rule, tier as a byte, then 0.
        Core.Send(Core.CreateMessage(RoomProtocol.CREATE_ROOM,
            RoomMessageType.CREATE_ROOM, new int[] { (int)Mode, GameRule.FirstHelp, (byte)tier, 0 }));
    }
    public void EnterRoom()
    {
        Core.Send(Core.CreateMessage(RoomProtocol.CREATE_ROOM, RoomMessageType.ENTER_ROOM, new int[] { roomId }));
    }

    public void OpenExtraWindow()
    {
        // Treats any x left of -1000 as closed. A half-finished slide out at -1500 therefore
        // reverses toward the open position at -890; otherwise the window slides to -2100.
        if (m_ExtraInfoWindow.localPosition.x < -1000)
        {
            // Stops the running slide first, so two tweens never move the window at once.
            if (OpenExtraInfoAnim != null)
            {
                StopCoroutine(OpenExtraInfoAnim);
            }
            OpenExtraInfoAnim = StartCoroutine(Core.TransformAnim(m_ExtraInfoWindow, new Vector2(-890, m_ExtraInfoWindow.localPosition.y), 0.3f));
        }
        else
        {
            if (OpenExtraInfoAnim != null)
            {
                StopCoroutine(OpenExtraInfoAnim);
            }
            OpenExtraInfoAnim = StartCoroutine(Core.TransformAnim(m_ExtraInfoWindow, new Vector2(-2100, m_ExtraInfoWindow.localPosition.y), 0.3f));
        }
    }
    public void OpenRecordWindow()
    {
        ExtraInfoWindow.Instance.SetRecord = true;
        // Jumps at once with no animation: from anywhere left of 1000 to 1500, otherwise back to
        // 450.
        if (m_RecordWindow.transform.localPosition.x < 1000)
        {
            m_RecordWindow.transform.localPosition = new Vector2(1500, m_RecordWindow.transform.localPosition.y);
        }
        else
        {
            m_RecordWindow.transform.localPosition = new Vector2(450, m_RecordWindow.transform.localPosition.y);
        }
    }
    #endregion

    #region Game
    public void ButtonFuntion() // 临时调试
    {
        var sk = SystemGame.Instance.m_SkAnimMain;
        // The int overload of Random.Range excludes its upper bound, so this picks 0 or 1 with
        // even odds.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            SystemGame.Instance.PlayAnim(AnimType.WuShuang, sk, false);
        }
        else
        {
            SystemGame.Instance.PlayAnim(AnimType.DianKuang, sk, false);
        }
    }
    public void HeroWindowButton()
    {
        if (Reference.ChooseHeroWindow.activeSelf)
        {
            Reference.ChooseHeroWindow.SetActive(false);
            Reference.HeroWindowHide.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = "显示窗口";
        }
        else
        {
            Reference.ChooseHeroWindow.SetActive(true);
            Reference.HeroWindowHide.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = "隐藏窗口";

        }
    }
    public void SendChatMsg()
    {
        StartCoroutine(WaitTimeButton(Reference.ChatButton, 0.5f, "main/button2", () =>
        {
            // An empty input only alerts ("no empty content") and sends nothing.
            if (Reference.ChatInput.text.Length == 0)
            {
                SystemGame.Instance.Alert("不可输入空内容");
                return;
            }
            // Sends the dropdown index as the int argument and the text as the string argument,
            // then clears the input for the next message.
            Core.Send(Core.CreateMessage(RoomProtocol.ROOM_MSG, RoomParam.CHAT, new int[] { Reference.ChatDrop.value }, new float[0], new string[] { Reference.ChatInput.text }));
            Reference.ChatInput.text = "";
        }));
    }
    public void OpenChatWindow()
    {

        Reference.ChatWindow.SetActive(true);
        Reference.ChatText.text = SystemGame.Instance.chat;
        // Makes the content 60 units taller than the text, then (0, 0) scrolls the view to the
        // bottom, so the latest chat is shown.
        Reference.ChatContent.sizeDelta = new Vector2(Reference.ChatContent.sizeDelta.x, Reference.ChatText.preferredHeight + 60);
        Reference.ChatSW.normalizedPosition = new Vector2(0, 0);
    }
    public void CloseChatWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseTipWindowButton, Reference.ChatWindow.transform, "main/button1", () =>
        {

        }, true));
    }
    public void CloseTipWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseTipWindowButton, Reference.TipWindow.transform, "main/button1", () =>
        {

        }, true));
    }
    public void CloseSkinWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseTipWindowButton, Reference.SkinWindow.transform, "main/button1", () =>
        {

        }, true));
    }
    public void LeaveRoom()
    {
        // A dead player leaves at once; a living one gets a confirmation window first, and
        // LeaveConfirm then does the same send and scene load.
        if (Room.Instance.Self.IsDead)
        {
            Core.Send(Core.CreateMessage(RoomProtocol.ROOM_MSG, RoomParam.LEAVE));
            Core.LoadScene("Menu");
        }
        else
        {

            StartCoroutine(OpenWindowButton(Reference.GameSettingButton, Reference.LeaveConfirmWindow, "main/button2", () =>
            {

            }, false));
        }
    }
    public void LeaveConfirm()
    {
        Core.Send(Core.CreateMessage(RoomProtocol.ROOM_MSG, RoomParam.LEAVE));
        Core.LoadScene("Menu");

    }
    public void CloseLeaveConfirmWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseSettingButton, Reference.LeaveConfirmWindow, "main/button1", () =>
        {

        }, true));
    }
    /// <summary>
    /// Hero whose skin list is currently built; it lets CreateSkinWindow skip the rebuild when the
    /// hero is unchanged.
    /// </summary>
    private string skinHero;
    public void CreateSkinWindow()
    {
        Reference.SkinWindow.gameObject.SetActive(true);
        if (skinHero == Room.Instance.Self.Hero)
        {
            return;
        }
        // Destroy is deferred until the end of the frame, so childCount stays the same and every
        // index stays valid while the loop runs.
        for (int i = 0; i < Reference.SkinList.childCount; i++)
        {
            Destroy(Reference.SkinList.GetChild(i).gameObject);
        }
        var hero = Core.GetHero(Room.Instance.Self.Hero);
        var mainPlayer = Instantiate(SystemGame.Instance.PlayerPrefab, Reference.SkinList);
        mainPlayer.transform.localPosition = new Vector2(-590, -32);
        mainPlayer.InSkin = true;
        mainPlayer.m_CardCountObj.SetActive(false);
        mainPlayer.SetHero(Room.Instance.Self.Hero);
        mainPlayer.transform.Find("HpBack").gameObject.SetActive(false);
        mainPlayer.DEF = 0;
        mainPlayer.Group = Room.Instance.Self.Group;
        // Cached before the null-skin check, so a hero with no skins is not rebuilt on the next
        // open either.
        skinHero = Room.Instance.Self.Hero;
        if (hero.Skin == null)
        {
            Reference.SkinWindowContent.sizeDelta = new Vector2(Reference.SkinWindowContent.sizeDelta.x, 300);
            Reference.SkinWindowSW.normalizedPosition = new Vector2(0, 1);
            return;
        }
        for (int i = 0; i < hero.Skin.Length; i++)
        {
            var player = Instantiate(SystemGame.Instance.PlayerPrefab, Reference.SkinList);
            // The base hero takes slot 0 and skin i takes slot i + 1, laid out five per row, 300
            // apart across and 350 down. Example: i = 4 is slot 5, so column 0, row 1, at (-590,
            // -382).
            player.transform.localPosition = new Vector2(-590 + 300 * ((i + 1) % 5), -32 - 350 * ((i + 1) / 5));
            player.InSkin = true;
            player.m_CardCountObj.SetActive(false);
            player.SetHero(Room.Instance.Self.Hero);
            player.transform.Find("HpBack").gameObject.SetActive(false);
            player.DEF = 0;
            player.Group = Room.Instance.Self.Group;
            player.SetSkin(hero.Skin[i]);
            if (!Core.HasSkin(Room.Instance.Self.Hero, hero.Skin[i]))
            {
                // Skins the player does not own are dimmed to 32% brightness, with full alpha.
                player.m_Image.color = new Color(0.32f, 0.32f, 0.32f, 1);
            }

        }
        // The height follows the row count of Length + 1 slots: 4 skins fit in one row (350 + 80 =
        // 430), while 5 skins spill into a second row (700 + 80 = 780). (0, 1) then scrolls to the
        // top.
        Reference.SkinWindowContent.sizeDelta = new Vector2(Reference.SkinWindowContent.sizeDelta.x, (350) * (hero.Skin.Length / 5 + 1) + 80);
        Reference.SkinWindowSW.normalizedPosition = new Vector2(0, 1);
    }

    public void PrepareHero()
    {
        ReferenceGame reference = SystemGame.Instance.Reference;
        StartCoroutine(WaitTimeButton(reference.ChooseHeroPrepareButton, 0.3f, "main/none", () =>
        {
            // The second int tells the server the action: 0 here to prepare, 1 in HelpHero and 2
            // in ConfirmHero.
            Core.Send(Core.CreateMessage(RoomProtocol.ROOM_MSG, RoomParam.HERO, new int[] { GameManager.op, 0 }, new float[0], new string[] { Room.Instance.ChooseHero }));
        }));
    }

    public void HelpHero()
    {
        ReferenceGame reference = SystemGame.Instance.Reference;
        StartCoroutine(WaitTimeButton(reference.ChooseHeroPrepareButton, 0.3f, "main/none", () =>
        {
            Core.Send(Core.CreateMessage(RoomProtocol.ROOM_MSG, RoomParam.HERO,
                 new int[] { GameManager.op, 1 }, new float[0], new string[] { Room.Instance.ChooseHero }));
        }));
    }

    /// <summary>
    /// Sends only when a hero is preselected. In a shared pick, a selected hero in HeroOtherList
    /// overrides one in HeroMeList. If a selection exists and differs from the preselected hero, an
    /// alert is shown and nothing is sent; with no selection at all, the preselected hero is
    /// confirmed.
    /// </summary>
    public void ConfirmHero()
    {
        ReferenceGame reference = SystemGame.Instance.Reference;
        if (reference.ChooseHeroMe.Hero != null)
        {
            Player play = null;
            foreach (var hero in reference.HeroMeList)
            {
                if (hero.m_Select.activeSelf)
                {
                    play = hero;
                    break;
                }
            }
            if (Room.Instance.ChooseShare)
            {
                foreach (var hero in reference.HeroOtherList)
                {
                    if (hero.m_Select.activeSelf)
                    {
                        play = hero;
                        break;
                    }
                }
            }
            if (play != null && play.Hero != reference.ChooseHeroMe.Hero)
            {
                SystemGame.Instance.Alert("选择角色与预选角色不一致");
                return;
            }
            Core.Send(Core.CreateMessage(RoomProtocol.ROOM_MSG, RoomParam.HERO,
                      new int[] { GameManager.op, 2 }, new float[0], new string[] { reference.ChooseHeroMe.Hero }));
        }
    }
    #endregion
}
