/*
 * Drives the Menu's hero browser, skin window, collection reward, shop tabs, draws and ban window
 * by clicks, and answers each client message with Reply after reading it with Receive or Next. The
 * constructor enters the Menu with a fixed list of owned heroes and reads the three messages the
 * Menu sends on entry, so every later read sees messages caused by the test's own clicks. Next,
 * Text and Children turn messages and UI trees into plain strings, so most checks are one string
 * comparison. Press and AssertAlert step the engine until the UI reaches a state rather than
 * expecting it within one frame.
 */
using System.Linq;
using GaldeTro.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The Menu's hero and shop jobs from clicks, against the server played by the test.
    /// </summary>
    public sealed class MenuShopTests : GameWithServer
    {
        /// <summary>
        /// Read through SystemMenu.Instance on every use and never cached, so it follows whatever
        /// Menu instance exists at that moment.
        /// </summary>
        private static ReferenceMenu Menu => SystemMenu.Instance.Reference;

        public MenuShopTests()
        {
            // Seven hero names follow Alice here (caocao through zhugeliang), which is the count
            // of 7 that the ban alert in BansFollowTheirRulesAndTheReplies reports.
            EnterTheMenu(new[] { 100, 20, 60, 4, 2 }, "Alice", "caocao", "liubei", "guanyu", "sunquan", "zhouyu", "zhaoyun", "zhugeliang");
            // These three reads take the Menu's entry requests, which MenuTests.StartRequests
            // checks as (4,13), (1,11) and (1,12). They are left unanswered, so Next in each test
            // starts at the first message a click causes.
            Receive();
            Receive();
            Receive();
        }

        private string Next()
        {
            Message m = Receive();
            // With no ints, the two spaces around the empty join meet. A message with type 4,
            // subtype 9, no ints and the string caocao_2 reads "4 9  | caocao_2". One with the int
            // 1 and no strings reads "4 10 1 | ".
            return $"{m.Type} {m.SubType} {string.Join(",", m.IntMsg)} | {string.Join(",", m.StrMsg)}";
        }

        /// <summary>
        /// Throws if the object or its TMP_Text is missing, which fails the test at the check that
        /// asked.
        /// </summary>
        private static string Text(string name) => Engine.Find(name).GetComponent<TMPro.TMP_Text>().text;

        /// <summary>The names of the object's shown children, with the text of their Text or Image/Text if any.</summary>
        private static string Children(string name)
        {
            // Only activeSelf is tested, so a child switched on under a hidden parent still
            // counts. An Image/Text label wins over a direct Text child because it is looked up
            // first. The sort makes the string independent of sibling order; for example, the wu
            // group's last entry is its Price label.
            Transform t = Engine.Find(name).transform;
            return string.Join(",", Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf).Select(c =>
                c.name + ((c.Find("Image/Text") ?? c.Find("Text"))?.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text x ? " " + x.text : "")).OrderBy(s => s));
        }

        /// <summary>Clicks a card or a head (no Button) once it is shown and the ban cool-down is over.</summary>
        private static void Press(string name)
        {
            // While Engine.Find returns null, the condition is false and stepping goes on. The
            // name is the failure message, so a timeout names the object that never became
            // clickable. The Step after the click runs one frame of the click's effects before the
            // caller checks them.
            Assert.True(Host.StepUntil(() => Engine.Find(name)?.activeInHierarchy == true && Menu.ButtonMenu.BanCD <= 0), name);
            ConsoleInput.Click(Engine.Find(name));
            Engine.Step();
        }

        private static void AssertAlert(string text)
        {
            // Waits for the exact text as well as the open window, so an alert still showing
            // different text does not pass. On timeout the text actually shown is reported.
            Assert.True(Host.StepUntil(() => Menu.AlertWindow.gameObject.activeSelf && Menu.AlertText.text == text), Menu.AlertText.text);
        }

        [Fact]
        public void BrowseHeroesByPackColumnFilterSearchAndCard()
        {
            Click("HeroButton");
            // The pack groups are built after the window opens, so the filters are clicked only
            // once the wei group exists.
            Assert.True(Host.StepUntil(() => Engine.Find("HeroWindowContentList/wei") != null));
            Click("mystic");
            // Each assertion reads the list after the last click: under mystic only huan shows,
            // FilterNotOwned leaves simayi in wei, and FilterFree leaves shu with no shown hero.
            Assert.Equal("huan", Children("HeroWindowContentList"));
            Click("base");
            Click("FilterNotOwned");
            Assert.Equal("simayi", Children("wei/List"));
            Click("FilterFree");
            Assert.Equal("", Children("shu/List"));

            Click("SearchHeroButton");
            Type("SearchHeroInput", "赵云");
            Click("SearchButton");
            // A search for the hero name lists both the base and the jie form, in sorted order. A
            // name with no hero leaves the parent empty.
            Assert.Equal("jie_zhaoyun,zhaoyun", Children("SearchHeroParent"));
            Type("SearchHeroInput", "张飞");
            Click("SearchButton");
            Assert.Equal("", Children("SearchHeroParent"));
            Click("NewHeroButton");
            // The new-hero view groups heroes under an object named by version, which is read here
            // by its path.
            Assert.Equal("zhaoyun,zuoci", Children("1.0.1/List"));

            Click("FilterAll");
            // FilterAll comes first, so zhaoyun is shown again before Press waits for it.
            Press("zhaoyun");
            Assert.Equal(("赵云", "a", "b"), (Text("BanName"), Menu.Tier2v2.sprite.name, Menu.TierDoudizhu.sprite.name));
            // Swapping the tier moves the panel to the jie form and changes the 2v2 tier sprite
            // from a to s. The chosen form is stored in PlayerPrefs under the base hero's key.
            Click("SwapTierButton");
            Assert.Equal(("<b>界</b>赵云", "s"), (Text("BanName"), Menu.Tier2v2.sprite.name));
            Assert.Equal("jie_zhaoyun", PlayerPrefs.GetString("zhaoyun"));
            Click("CloseInfoButton");
            Press("zhugeliang");
            Click("SwapButton");
            Assert.Equal("卧龙诸葛亮", Text("BanName"));

            // Holding a head, rather than clicking it, fills the tip window, which starts with the
            // bold hero name line and the first skill line.
            ConsoleInput.Hold(Engine.Find("caocao"), "1");
            Assert.StartsWith("<b>曹操</b>\n<b>奸雄</b>：", Menu.TipWindowText.text);
        }

        [Fact]
        public void SkinsPlayTheirVoicesAndABoughtSkinOrHeroShowsOwned()
        {
            Click("HeroButton");
            Press("caocao");
            Click("SkinButton");
            // Skin cards are found by the *#n path form. The wait covers the third card's sprite,
            // which is not yet set when the window first opens.
            Assert.True(Host.StepUntil(() => Engine.Find("SkinList/*#3").GetComponent<Player>().m_Image.sprite?.name == "caocao_2"));
            Press("SkinList/*#1");
            // The skill button and DeadSkin are each checked through the audio player's last clip
            // name, jianxiong1 and caocao.
            Click("jianxiong");
            Assert.True(Host.StepUntil(() => AudioPlayer.Instance.se?.name == "jianxiong1"));
            Click("DeadSkin");
            Assert.True(Host.StepUntil(() => AudioPlayer.Instance.se?.name == "caocao"));

            Press("SkinList/*#3");
            Assert.Equal("40", Text("BuySkinText"));
            Click("BuySkin");
            Assert.Equal("是否确认购买曹操的皮肤？", Text("HeroConfirmText"));
            Click("HeroConfirmYesButton");
            // Confirming sends (4,9) with the skin name and no ints. The test answers with the
            // same pair and name, then (3,2) with 20 and 4, after which the mint count reads 20
            // and the skin window is closed.
            Assert.Equal("4 9  | caocao_2", Next());
            Reply(4, 9, null, "caocao_2");
            Reply(3, 2, new[] { 20, 4 });
            Assert.True(Host.StepUntil(() => Data.mint == 20 && !Menu.SkinWindow.activeSelf));
            Click("SkinButton");
            Press("SkinList/*#3");
            // Once owned, the price reads ??? and the buy button is disabled.
            Assert.Equal(("???", false), (Text("BuySkinText"), Menu.BuySkin.interactable));

            Click("CloseSkinButton");
            Click("CloseInfoButton");
            Press("simayi");
            Assert.Equal("100", Text("BanBuyPrice"));
            Click("BanBuyButton");
            Click("HeroConfirmYesButton");
            Assert.Equal("4 9  | simayi", Next());
            // The (4,15) reply with 1 only raises the alert. simayi is added by the (4,9) reply
            // that follows, and the (3,1) reply with 100,0 sets the box count to 0.
            Reply(4, 15, new[] { 1 });
            AssertAlert("北宸宝盒不足");
            Reply(4, 9, null, "simayi");
            Reply(3, 1, new[] { 100, 0 });
            Assert.True(Host.StepUntil(() => Text("BaoHeCount") == "0" && Data.Heros.Contains("simayi") && !Menu.HeroWindow.gameObject.activeSelf));
        }

        [Fact]
        public void ACompleteGroupClaimsItsReward()
        {
            Click("HeroButton");
            // Children sorts the wu group so that Price comes last. Its label shows the 2/2
            // progress before the claim.
            Assert.Equal("Price 收集进度 2/2", Children("wu").Split(',').Last());
            Click("Price");
            Click("CollectButton");
            // The claim goes out as the same (4,9) request a purchase uses, naming the reward hero
            // xiaoqiao.
            Assert.Equal("4 9  | xiaoqiao", Next());
            Reply(4, 9, null, "xiaoqiao");
            Assert.True(Host.StepUntil(() => !Menu.CollectWindow.activeSelf && Data.Heros.Contains("xiaoqiao")));
            Click("HeroButton");
            // After the reply the label changes and the collect button stays disabled, so the
            // reward cannot be claimed twice from the UI.
            Assert.Equal("Price 收集任务已完成", Children("wu").Split(',').Last());
            Click("Price");
            Assert.False(Menu.CollectButton.interactable);
        }

        [Fact]
        public void TheShopTabsListTheirPricesAndABuyIsSent()
        {
            Click("ShopButton");
            // The shop opens on the DuoBao content before any tab is clicked.
            Assert.True(Menu.ShopDuoBaoContent.activeSelf);
            Click("ShopZhiShouButton");
            Assert.Equal("diaochan 800", Children("PriceList"));
            Click("ShopRareButton");
            Assert.Equal("zuoci 30", Children("PriceList"));
            Click("ShopSkinXianShi");
            // Entries sort by name, so caocao_1 20 comes first and zhaoyun_101 30 comes last.
            Assert.Equal("caocao_1 20,caocao_2 40,zhaoyun_1 10,zhaoyun_101 30", Children("PriceList"));
            Click("ShopSkinDuoBao");
            Assert.True(Menu.ShopSkinDuoBaoContent.activeSelf);
            Click("ShopXianShiButton");
            // Switching to the XianShi tab hides the skin DuoBao content opened by the previous
            // click.
            Assert.False(Menu.ShopSkinDuoBaoContent.activeSelf);
            Assert.Equal("diaochan 50,jie_zhaoyun 300,lvbu 150,simayi 100,xiaoqiao 50", Children("PriceList"));

            Click("PriceList/diaochan");
            Assert.Equal("是否确认购买貂蝉？", Text("ShopConfirmText"));
            Click("ShopConfirmYesButton");
            Assert.Equal("4 9  | diaochan", Next());
            Reply(4, 9, null, "diaochan");
            // Once the (4,9) reply names diaochan, the XianShi list drops her and keeps the other
            // four entries.
            Assert.True(Host.StepUntil(() => Children("PriceList") == "jie_zhaoyun 300,lvbu 150,simayi 100,xiaoqiao 50"));
        }

        [Fact]
        public void DrawsShowTheHeroesWithRefundsAndThePrizes()
        {
            Click("ShopButton");
            Click("ShopDuoBaoOneButton");
            // One draw sends int 1 and five draws send 5. The skin draws below use subtype 11
            // instead of 10.
            Assert.Equal("4 10 1 | ", Next());
            Reply(4, 10, null, "guanyu");
            Assert.True(Host.StepUntil(() => Menu.HeroGetWindow.gameObject.activeSelf));
            // guanyu is among the owned names passed to the constructor, so the repeat badge
            // shows, here with 4.
            Assert.Equal(("guanyu", "4"), (Menu.HeroGets[0].Hero, Text("0/repeat/Text")));
            Click("CloseHeroGetButton");
            // A hero without tiers (wolong) gets the C badge, and as it is new, no refund.
            Click("ShopDuoBaoOneButton");
            Assert.Equal("4 10 1 | ", Next());
            Reply(4, 10, null, "wolong");
            // HeroGets[0] is reused between draws, so the wait is on its hero changing to wolong.
            Assert.True(Host.StepUntil(() => Menu.HeroGets[0].Hero == "wolong" && !Menu.HeroGets[0].transform.Find("repeat").gameObject.activeSelf));
            Assert.Equal(GameManager.TierSprites[Tier.C], Menu.HeroGets[0].transform.Find("Tier").GetComponent<UnityEngine.UI.Image>().sprite);
            Click("CloseHeroGetButton");
            Click("ShopDuoBaoFiveButton");
            Assert.Equal("4 10 5 | ", Next());
            Reply(4, 10, null, "lvbu", "caocao", "diaochan", "zuoci", "simayi");
            // The five results fill HeroGets from index 1, so simayi, the fifth name, is at index
            // 5. lvbu at 1 is new (no repeat badge), and the owned caocao at 2 shows 20.
            Assert.True(Host.StepUntil(() => Menu.HeroGets[5].gameObject.activeSelf && Menu.HeroGets[5].Hero == "simayi"));
            Assert.Equal((false, true, "20"), (Menu.HeroGets[1].transform.Find("repeat").gameObject.activeSelf,
                Menu.HeroGets[2].transform.Find("repeat").gameObject.activeSelf, Text("2/repeat/Text")));
            Assert.Contains("lvbu", Data.Heros);

            Click("CloseHeroGetButton");
            Click("ShopSkinDuoBao");
            Click("SkinOneButton");
            Assert.Equal("4 11 1 | ", Next());
            // The ints are read in pairs: (2,3) gives ×3 with the mint sprite.
            Reply(4, 11, new[] { 2, 3 }, "获得北宸宝结");
            Assert.True(Host.StepUntil(() => Menu.PrizeWindow.gameObject.activeSelf));
            Assert.Equal(("×3", "mint", "获得北宸宝结"), (Text("PrizeWindowNumText"), Menu.PrizeWindowImage.sprite.name, Text("PrizeWindowTipText")));
            Click("ClosePrizeButton");
            Click("SkinFiveButton");
            Assert.Equal("4 11 5 | ", Next());
            // Among the five pairs, the one at index 2 is (2,5) and gives ×5, and the one at index
            // 4 is (1,4) and gives ×4 with the fuel1 sprite.
            Reply(4, 11, new[] { 2, 1, 2, 2, 2, 5, 2, 1, 1, 4 }, "获得北宸宝结");
            Assert.True(Host.StepUntil(() => Menu.PrizeGroup.gameObject.activeSelf));
            Assert.Equal(("×5", "×4", "fuel1"), (Menu.PrizeGroupText[2].text, Menu.PrizeGroupText[4].text, Menu.PrizeGroupImage[4].sprite.name));
        }

        [Fact]
        public void BansFollowTheirRulesAndTheReplies()
        {
            Click("BanHeroButton");
            // Only guanyu, sunquan and zhouyu show in the ban window's starting view.
            Assert.Equal("guanyu,sunquan,zhouyu", Children("BanWindowContent"));
            Press("BanWindowContent/guanyu");
            AssertAlert("当前可禁用数不足，可开启其他角色以禁用此角色");
            // The first press raises the not-enough alert. Switching to column A lets the same
            // head be banned.
            Click("BanWindowColumnList/A");
            Press("BanWindowContent/guanyu");
            ConsoleInput.Click(Engine.Find("BanWindowContent/guanyu"));
            // After the press and the extra click, the client sends (4,12) with 1,2 and guanyu.
            Assert.Equal("4 12 1,2 | guanyu", Next());
            Reply(4, 12, new[] { 0, 2 }, "guanyu");
            Assert.True(Host.StepUntil(() => Engine.Find("BanWindowContent/guanyu").GetComponent<HeroHead>().BanImage.activeSelf));
            Press("BanWindowContent/guanyu");
            // Pressing the banned head again sends 0,2. The reply 1,2 clears guanyu's ban for the
            // arguments 0 and Tier.A.
            Assert.Equal("4 12 0,2 | guanyu", Next());
            Reply(4, 12, new[] { 1, 2 }, "guanyu");
            Assert.True(Host.StepUntil(() => !Core.IsBan("guanyu", 0, Tier.A)));
            Reply(4, 12, new[] { 2, 2 }, "sunquan");
            // A pushed (4,12) with 2,2 raises the owned-count alert, which reports the 7 owned
            // heroes.
            AssertAlert("拥有5个以上角色才能禁用，您当前拥有7个");

            Click("BanWindowModeList/3");
            // Mode 3 hides the column list.
            Assert.False(Menu.BanWindowColumnList.gameObject.activeInHierarchy);
            Press("BanWindowContent/caocao");
            AssertAlert("当前可禁用数不足，您当前拥有7个角色");
            // With more than 60 owned heroes not banned, mode 3 bans.
            for (int i = 0; i < 60; i++)
            {
                // Each of caocao0 to caocao59 reuses caocao's hero data and joins the owned list,
                // taking the count from 7 to 67, after which the press sends (4,12) with 1,36.
                HeroManager.Instance.HeroList["caocao" + i] = Core.GetHero("caocao");
                Data.Heros.Add("caocao" + i);
            }
            Press("BanWindowContent/caocao");
            Assert.Equal("4 12 1,36 | caocao", Next());
        }
    }
}
