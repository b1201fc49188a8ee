/*
 * Holds scene references: ReferenceGame gathers in-game UI objects and ReferenceMenu gathers menu
 * UI objects, as public fields that no code here assigns apart from a few in Awake. Other scripts
 * reach them through members such as MenuObject.Reference and SystemGame.Instance.Reference, as
 * SortList does. Each Awake fills only what code finds: the card back sprite, or the menu's
 * hero-get slots, room player entries and prize images and texts, all looked up by child name.
 * ReferenceMenu's Awake also adds a check on the typed room number, which toggles the
 * room-creation options. ReferenceSeGame is empty.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GaldeTro;

#pragma warning disable CS0169, CS0108, CS0414

public class ReferenceGame : MonoBehaviour
{
    public TextMeshProUGUI ChooseHeroTip;

    public Player ChooseHeroMe;
    public Player ChooseHeroOther;
    public GameObject ChooseHeroMeBack;
    public GameObject ChooseHeroOtherBack;

    public Transform ChooseHeroMeList;
    public Transform ChooseHeroOtherList;
    public Slider ChooseHeroTime;
    public Button ChooseHeroPrepareButton;
    public Button ChooseHeroHelpButton;
    public Button ChooseHeroConfirmButton;
    public List<Player> HeroMeList;
    public List<Player> HeroOtherList;

    public GameObject MaskMain;

    public GameObject ChooseHeroWindow;

    public Transform Alert;
    public TextMeshProUGUI AlertText;

    public TextMeshProUGUI TipWindowText;
    public RectTransform TipWindowContent;
    public ScrollRect TipWindowSW;
    public GameObject TipWindow;
    public Button CloseTipWindowButton;

    public Sprite CardBack;

    public Canvas Canvas;
    public Transform GameSettingWindow;
    public Button GameSettingButton;
    public Button CloseSettingButton;

    public Transform TouXiangConfirmWindow;
    public Transform LeaveConfirmWindow;
    public Button TouXiangButton;
    public TextMeshProUGUI TouXiangTip;

    public GameObject ReconnectText;
    public GameObject PinDianWindow;
    public TextMeshProUGUI PinDianLable;
    public TextMeshProUGUI PinDianLeftText;
    public TextMeshProUGUI PinDianRightText;
    public Card PinDianLeftCard;
    public Card PinDianRightCard;

    public Transform SkinWindow;
    public Transform SkinList;
    public RectTransform SkinWindowContent;
    public ScrollRect SkinWindowSW;

    public GameObject ChatWindow;
    public TextMeshProUGUI ChatText;
    public RectTransform ChatContent;
    public ScrollRect ChatSW;
    public Button ChatButton;
    public TMP_Dropdown ChatDrop;
    public TMP_InputField ChatInput;

    public GameObject LeftButtons;
    public GameObject RightButtons;
    public Button HeroWindowHide;
    public Button LeaveRoomButton;

    public Transform SortCardWindow;
    /// <summary>
    /// Both start with 4 slots. SortList.IsSelect and OnPointerClick count selections across every
    /// element of SortLists, so no element may be null when a sort entry is clicked or changed.
    /// </summary>
    public Transform[] SortWindowList = new Transform[4];
    public SortList[] SortLists = new SortList[4];

    public Transform HeroWindowHeroList;
    public Transform HeroWindowSkillList;
    public RectTransform HeroWindowContent;
    public ScrollRect HeroWindowSR;

    public Transform ThrowParent;
    public GameObject EggWindow;

    public Transform SetIdenWindow;
    public TextMeshProUGUI Identity;

    /// <summary>
    /// Overwrites whatever CardBack held with the sprite Asset.GetAsset returns for
    /// "img/card/back", once for each Awake.
    /// </summary>
    private void Awake()
    {
        CardBack = Asset.GetAsset<Sprite>("img/card/back");
    }
}

public class ReferenceMenu : MonoBehaviour
{
    /// <summary>
    /// MenuPlayer sends an invite only while this object is active and SystemMenu's roomId is above
    /// 0.
    /// </summary>
    public GameObject RoomWindow;

    /// <summary>
    /// 国战房间
    /// </summary>
    public Transform StandardGameWindow;
    /// <summary>
    /// 玩家名
    /// </summary>
    public TextMeshProUGUI PlayerName;
    /// <summary>
    /// 玩家头像
    /// </summary>
    public Image PlayerHead;
    /// <summary>
    /// 模式下拉菜单
    /// </summary>
    public TMP_Dropdown StandardMode;
    /// <summary>
    /// 时间下拉菜单
    /// </summary>
    public TMP_Dropdown StandardTime;
    /// <summary>
    /// 房间号
    /// </summary>
    public TextMeshProUGUI RoomId;
    /// <summary>
    /// 房间模式
    /// </summary>
    public TextMeshProUGUI RoomMode;
    /// <summary>
    /// 房间时间
    /// </summary>
    public TextMeshProUGUI RoomTime;
    /// <summary>
    /// 房间玩家列表
    /// </summary>
    public Transform RoomPlayerList;
    /// <summary>
    /// Awake appends one MenuPlayer per child of RoomPlayerList, in child order. The list must
    /// already exist, and any entries it holds stay ahead of the added ones.
    /// </summary>
    public List<MenuPlayer> RoomPlayers;

    public Transform AlertWindow;
    /// <summary>
    /// 提示内容
    /// </summary>
    public TextMeshProUGUI AlertText;

    /// <summary>
    /// Its end-of-edit listener, added in Awake, checks the room number and drives RoomIdTip and
    /// ButtonMenu.
    /// </summary>
    public TMP_InputField RoomInput;
    public TextMeshProUGUI RoomIdTip;
    public TextMeshProUGUI RoomStartButtonText;

    public Transform PrizeWindow;


    /// <summary>
    /// HeadManager hides this window once a head has been chosen.
    /// </summary>
    public Transform ReheadWindow;
    public Transform HeroWindow;
    public Transform HeroWindowColumnList;
    public Transform SearchHeroWindow;
    public GameButton Package;
    public Transform PackageList;
    public GameButton HeroColumn;
    public Transform HeroWindowContentList;
    public RectTransform SearchHeroContentList;
    public Transform HeroContent;
    public Player PlayerPrefab;
    public Transform CacheList;
    public ScrollRect HeroContentSR;
    public ScrollRect HeroColumnSR;


    public TMP_InputField SearchHeroInput;
    public Transform SearchHeroParent;

    public GameObject TipWindow;
    public TextMeshProUGUI TipWindowText;
    public RectTransform TipWindowContent;
    public ScrollRect TipWindowSW;

    public Transform ShopWindow;
    public Transform ShopList;
    public Transform PriceDisplay;
    public Transform PriceList;
    public Transform ShopContentList;
    public ScrollRect ShopContentSR;
    public ScrollRect SeachHeroSW;
    public GameObject ShopBuyContent;
    public GameObject ShopDuoBaoContent;
    public GameObject ShopConfirm;
    public TextMeshProUGUI ShopConfirmText;
    public TextMeshProUGUI MoneyCount;
    public TextMeshProUGUI ShopMoneyCount;
    public TextMeshProUGUI BaoHeCount;
    public TextMeshProUGUI PrizeWindowTipText;
    public TextMeshProUGUI PrizeWindowNumText;
    public Image PrizeWindowImage;
    public GameObject CollectWindow;
    public TextMeshProUGUI CollectTip;
    public Player CollectPlayer;
    public Button CollectButton;
    public Button CollectCloseButton;

    /// <summary>
    /// MenuPlayer.HeadId reads HeadList through this reference to pick avatar sprites.
    /// </summary>
    public HeadManager HeadManager;
    /// <summary>
    /// Receives SetCreateRoomParamInteractive from the RoomInput listener added in Awake.
    /// </summary>
    public ButtonMenu ButtonMenu;

    public Button StandardGameButton;
    public Button CreateEnterRoom;
    public Button CloseStandardGame;
    public Button LeaveRoomButton;
    public Button RoomStartButton;
    public Button ClosePrizeButton;
    public Button ReheadButton;
    public Button CloseReheadButton;
    public Button HeroButton;
    public Button CloseTipWindowButton;
    public Button ShopButton;
    public Button ShopZhiShouButton;
    public Button ShopDuoBaoButton;
    public Button ShopXianShiButton;
    public Button CloseShopButton;
    public Button ShopConfirmYesButton;
    public Button ShopConfirmNoButton;
    public Button ShopDuoBaoOneButton;
    public Button ShopDuoBaoFiveButton;

    public Toggle Ban2V2;
    public Toggle BanDouDiZhu;
    public Toggle BanShenFen;
    public Toggle BanZhengZhan;
    public TextMeshProUGUI Text2V2;
    public TextMeshProUGUI TextDouDiZhu;
    public TextMeshProUGUI TextShenFen;
    public TextMeshProUGUI TextZhengZhan;
    public TextMeshProUGUI BanName;
    public TextMeshProUGUI BanSkill;
    public Player BanHero;
    public RectTransform BanContent;
    public ScrollRect BanSW;
    public GameObject BanWindow;
    public Image Ban2V2Img;
    public Image BanDouDiZhuImg;
    public Image BanShenFenImg;
    public Image BanZhengZhanImg;

    public Button BanBuyButton;
    public TextMeshProUGUI BanBuyPrice;
    public Image BanBuyCoin;

    public GameObject HeroConfirm;
    public TextMeshProUGUI HeroConfirmText;

    public GameObject SkinWindow;
    public Transform SkinList;
    public RectTransform SkinWindowContent;
    public ScrollRect SkinSW;
    public GameButton SkinSkill;
    public Transform SkinSkillList;
    public GameButton DeadSkin;
    public Button BuySkin;
    public TextMeshProUGUI BuySkinText;
    public Button ShopSkinDuoBao;
    public GameObject ShopSkinDuoBaoContent;
    public Button ShopSkinXianShi;
    public TextMeshProUGUI ShopMintCount;
    public TextMeshProUGUI ShopGemCount;
    public Button ShopRareButton;

    public Transform NewHeroContentList;
    public Transform NewHeroContent;
    public Transform NewHeroWindowContentList;
    public ScrollRect NewHeroSR;
    public Transform NewHeroGroup;
    public Transform NewHeroWindow;
    public TextMeshProUGUI PiPeiText;
    public Transform PiPeiWindow;
    public HeroHead HeadPrefab;
    public Transform BanWindowContent;
    public ScrollRect BanWindowSR;
    public Transform BanWindowPackList;
    public Transform BanWindowColumnList;
    public Transform BanWindowModeList;
    public Transform BanHeroWindow;
    public GameButton BanPackage;
    public Transform PrizeGroup;
    /// <summary>
    /// Both start with 5 slots, and Awake fills every slot by child name, so the array lengths
    /// decide which children of PrizeGroup are looked up.
    /// </summary>
    public Image[] PrizeGroupImage = new Image[5];
    public TextMeshProUGUI[] PrizeGroupText = new TextMeshProUGUI[5];

    public Button SwapButton;
    public Image HeroInfoTier;
    public Image Tier2v2;
    public Image TierDoudizhu;
    public Image TierShenfen;

    public GameObject BanTierList;
    public TextMeshProUGUI RoomTier;
    public TextMeshProUGUI RoomPile;
    public Toggle EnableBCPile;
    public TextMeshProUGUI PiPeiTip;
    public Button PiPeiButton;
    public Toggle[] PiPeiParam;

    /// <summary>
    /// Awake fills all six from children of HeroGetWindow named "0" to "5".
    /// </summary>
    public Player[] HeroGets = new Player[6];
    public Button SwapTierButton;
    public GameObject TierList;
    public TMP_Dropdown TierSelect;
    [Header("Others")]
    public Transform HeroGetWindow;

    public Canvas Canvas;
    public Transform AddTierPrefab;
    public Button AddFriendButton;
    public TMP_InputField AddFriendInput;
    public GameObject FriendWindow;
    public MenuPlayer FriendPrefab;
    public Transform FriendContent;
    public Transform ConfirmPrefab;
    public ScrollRect FriendSW;
    public GameObject InviteWindow;
    public TextMeshProUGUI InviteMode;
    public TextMeshProUGUI InviteTier;
    public TextMeshProUGUI InviteTime;
    public TextMeshProUGUI InvitePile;
    public TextMeshProUGUI InviteTitle;

    /// <summary>
    /// Each lookup uses Transform.Find, which returns null for a missing child. A missing or
    /// renamed child then makes GetComponent throw, and the rest of Awake, the RoomInput listener
    /// included, never runs.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < 6; i++)
        {
            HeroGets[i] = HeroGetWindow.Find($"{i}").GetComponent<Player>();
        }
        // A child without a MenuPlayer adds a null entry, since GetComponent returns null.
        for (int i = 0; i < RoomPlayerList.childCount; i++)
        {
            RoomPlayers.Add(RoomPlayerList.GetChild(i).GetComponent<MenuPlayer>());
        }
        // With 5 slots each, images come from children "1" to "5" and texts from "6" to "10"; e.g.
        // i = 2 finds image "3" and text "8".
        for (int i = 0; i < PrizeGroupImage.Length; i++)
        {
            PrizeGroupImage[i] = PrizeGroup.Find((i + 1).ToString()).GetComponent<Image>();
        }
        for (int i = 0; i < PrizeGroupText.Length; i++)
        {
            PrizeGroupText[i] = PrizeGroup.Find((i + 6).ToString()).GetComponent<TextMeshProUGUI>();
        }

        // A non-empty entry counts as valid only if Core.IsOnlyNumString accepts it and it has
        // exactly 4 characters, e.g. "0421"; "421" or "04a1" show the red error tip.
        RoomInput.onEndEdit.AddListener((text) =>
        {
            if (!(text == null || text == ""))
            {
                if (Core.IsOnlyNumString(text) && text.Length == 4)
                {
                    // Valid input clears the tip text but leaves its active state and colour as
                    // they were.
                    RoomIdTip.text = "";
                }
                else
                {
                    RoomIdTip.text = "房间号错误";
                    RoomIdTip.gameObject.SetActive(true);
                    RoomIdTip.color = Color.red;
                }
            }
            // Runs on every end of edit. The create-room options get true only when the field is
            // empty, and false whenever a room number, valid or not, has been typed.
            ButtonMenu.SetCreateRoomParamInteractive(text == null || text == "");
        });
    }

    /// <summary>
    /// Turns the toggle component back on after waiting on Config.wait_0_5s.
    /// </summary>
    private IEnumerator ReEnable(Toggle toggle)
    {
        yield return Config.wait_0_5s;
        toggle.enabled = true;
    }
}

public class ReferenceSeGame : MonoBehaviour
{
}
