/*
 * Scene singleton for the single-player map screen. Awake registers Instance, sets
 * GameManager.status, starts the map music and blanks Skills; Start sends a request and polls
 * until the set flag turns true, then hides the mask, equipment and RongHe windows. Its other
 * public methods are UI entry points that write into widgets held by SingleReference: dialog,
 * choices, shop, prizes, tips and hero choice. It also keeps the equipment and item ids and the
 * two RongHe selections that EquipSlot and ItemSlot read and change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GaldeTro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SingleManager : MonoBehaviour
{
    public string Hero = "";
    public static SingleManager Instance;
    /// <summary>
    /// Start keeps waiting until something sets this true.
    /// </summary>
    public bool set;
    /// <summary>
    /// Item id picked in the shop by EquipSlot; SetShop resets it to 0 each time the shop opens.
    /// </summary>
    public short BuyItem;
    public string[] Skills = new string[3];
    public SingleReference SingleReference;
    /// <summary>
    /// One-based grid index of the item in each RongHe target, 0 when empty; ItemSlot fills and
    /// clears these.
    /// </summary>
    public short RongHe1;
    public short RongHe2;
    /// <summary>
    /// Five equipment ids, indexed by type - 1.
    /// </summary>
    private short[] equip = new short[5];
    /// <summary>
    /// Item ids per grid slot, indexed by slot - 1; ItemSlot reads them to pick target sprites.
    /// </summary>
    public short[] item = new short[20];

    /// <summary>
    /// type runs from 1 to 5 and also names the ShopEquipList child; type 3 with id 42 stores 42 in
    /// equip[2] and shows "img/item/42" in both places, while id 0 restores the "img/map/equip3"
    /// placeholder.
    /// </summary>
    public void SetEquip(int type, int id)
    {
        equip[type - 1] = (short)id;
        SingleReference.Equips[type - 1].GetComponent<EquipSlot>().Id = (short)id;
        if (id == 0)
        {
            SingleReference.Equips[type - 1].sprite = Asset.GetAsset<Sprite>(string.Format("img/map/equip{0}", type));
            SingleReference.ShopEquipList.Find(type.ToString()).GetComponent<Image>().sprite = Asset.GetAsset<Sprite>(string.Format("img/map/equip{0}", type));
        }
        else
        {
            SingleReference.Equips[type - 1].sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", id));
            SingleReference.ShopEquipList.Find(type.ToString()).GetComponent<Image>().sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", id));
        }
    }
    /// <summary>
    /// Any item change clears both RongHe selections and returns both targets to state 2 with the
    /// placeholder, so no stored one-based index is left pointing at changed content; the item grid
    /// and the RongHe grid are then updated at index - 1.
    /// </summary>
    public void SetItem(int index, int id)
    {
        item[index - 1] = (short)id;
        RongHe1 = 0;
        RongHe2 = 0;
        SingleReference.RongHe1.IsRongHe = 2;
        SingleReference.RongHe2.IsRongHe = 2;
        SingleReference.RongHe1.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/map/item");
        SingleReference.RongHe2.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/map/item");

        if (id == 0)
        {
            SingleReference.Items[index - 1].sprite = Asset.GetAsset<Sprite>("img/map/item");
            SingleReference.RongHeItems[index - 1].sprite = Asset.GetAsset<Sprite>("img/map/item");
        }
        else
        {
            SingleReference.Items[index - 1].sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", id));
            SingleReference.RongHeItems[index - 1].sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", id));
        }
    }
    void Awake()
    {
        Instance = this;
        GameManager.status = 150;
        Core.PlayBGM("bgm/map");
        // Fills every skill name with an empty string so none stays null.
        for(var i = 0; i < Skills.Length;i++)
        {
            Skills[i] = "";
        }
    }
    /// <summary>
    /// Runs as a coroutine; the windows stay visible until the set flag is raised, checked on each
    /// Config.wait_0_5s wait.
    /// </summary>
    public IEnumerator Start()
    {
        Core.Send(Core.CreateMessage(9, 3));
        while (!set)
        {
            yield return Config.wait_0_5s;
        }
        SingleReference.Mask.SetActive(false);
        SingleReference.EquipWindow.gameObject.SetActive(false);
        SingleReference.RongHeWindow.gameObject.SetActive(false);
    }
    /// <summary>
    /// A head index of 0 or more shows that portrait from Head with the short text box; a negative
    /// one hides the portrait and uses the long text box.
    /// </summary>
    public void Say(int head, string text)
    {
        SingleReference.SayObj.SetActive(true);
        if (head >= 0)
        {
            SingleReference.SayFace.gameObject.SetActive(true);
            SingleReference.LongText.gameObject.SetActive(false);
            SingleReference.ShortText.gameObject.SetActive(true);
            SingleReference.SayFace.sprite = SingleReference.Head[head];
            SingleReference.ShortText.text = text;
        }
        else
        {
            SingleReference.SayFace.gameObject.SetActive(false);
            SingleReference.LongText.gameObject.SetActive(true);
            SingleReference.ShortText.gameObject.SetActive(false);
            SingleReference.LongText.text = text;
        }
    }
    public void HideOp()
    {
        SingleReference.LeftOp.gameObject.SetActive(false);
        SingleReference.RightOp.gameObject.SetActive(false);
        SingleReference.SelectGroup.SetActive(false);
    }
    /// <summary>
    /// Returns to free movement by hiding the choice, dialog and shop panels and showing both
    /// control pads and OpMain.
    /// </summary>
    public void ActiveOp()
    {
        SingleReference.SelectGroup.SetActive(false);
        SingleReference.SayObj.SetActive(false);
        SingleReference.ShopWindow.gameObject.SetActive(false);
        SingleReference.OpMain.gameObject.SetActive(true);
        SingleReference.RightOp.gameObject.SetActive(true);
        SingleReference.LeftOp.gameObject.SetActive(true);
    }
    /// <summary>
    /// Shows one button per option and hides the rest of the three; two options leave Controls[2]
    /// hidden.
    /// </summary>
    public void SelectControl(string[] cons)
    {
        SingleReference.SelectGroup.SetActive(true);
        var i = 0;
        for (i = 0; i < cons.Length; i++)
        {
            SingleReference.Controls[i].gameObject.SetActive(true);
            SingleReference.Controls[i].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = cons[i];
        }
        for (; i < 3; i++)
        {
            SingleReference.Controls[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Counts positive prize ids and adds positive money to the coin counter; with nothing to give
    /// it returns without opening the window. PrizeList[3] is the coin row. With money the item
    /// icons sit at y -43 and the coin row at y -134; without money the icons are centered lower at
    /// y -75. Prizes 5 and 8 with no money give count 2, icons at x -228 and 164, coin row hidden.
    /// </summary>
    public void SetPrizeWindow(string tip, int money, int prize1, int prize2, int prize3)
    {
        var count = 0;
        if (prize1 > 0)
        {
            count++;
            SingleReference.PrizeList[0].sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", prize1));
        }
        if (prize2 > 0)
        {
            count++;
            SingleReference.PrizeList[1].sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", prize2));
        }
        if (prize3 > 0)
        {
            count++;
            SingleReference.PrizeList[2].sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", prize3));
        }
        if (money > 0)
        {
            // CoinText must hold plain integer text, or Convert throws before the window opens.
            SingleReference.CoinText.text = (Convert.ToInt32(SingleReference.CoinText.text) + money).ToString();
        }
        if (count == 0 && money == 0) return;
        SingleReference.PrizeWindow.SetActive(true);
        SingleReference.PrizeTip.text = tip;
        // Money only: the coin row alone, moved up to y -63.
        if (count == 0)
        {
            SingleReference.PrizeList[0].gameObject.SetActive(false);
            SingleReference.PrizeList[1].gameObject.SetActive(false);
            SingleReference.PrizeList[2].gameObject.SetActive(false);
            SingleReference.PrizeList[3].gameObject.SetActive(true);
            SingleReference.PrizeList[3].transform.localPosition = new Vector3(-40, -63, 0);
            SingleReference.PrizeList[3].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = string.Format("×{0}", money);
        }
        else
        {
            if (money > 0)
            {
                if (count == 1)
                {
                    SingleReference.PrizeList[0].gameObject.SetActive(true);
                    SingleReference.PrizeList[1].gameObject.SetActive(false);
                    SingleReference.PrizeList[2].gameObject.SetActive(false);
                    SingleReference.PrizeList[0].transform.localPosition = new Vector3(-40, -43, 0);
                }
                else if (count == 2)
                {
                    SingleReference.PrizeList[0].gameObject.SetActive(true);
                    SingleReference.PrizeList[1].gameObject.SetActive(true);
                    SingleReference.PrizeList[2].gameObject.SetActive(false);
                    SingleReference.PrizeList[0].transform.localPosition = new Vector3(-228, -43, 0);
                    SingleReference.PrizeList[1].transform.localPosition = new Vector3(164, -43, 0);
                }
                else if (count == 3)
                {
                    SingleReference.PrizeList[0].gameObject.SetActive(true);
                    SingleReference.PrizeList[1].gameObject.SetActive(true);
                    SingleReference.PrizeList[2].gameObject.SetActive(true);
                    SingleReference.PrizeList[0].transform.localPosition = new Vector3(-320, -43, 0);
                    SingleReference.PrizeList[1].transform.localPosition = new Vector3(-40, -43, 0);
                    SingleReference.PrizeList[2].transform.localPosition = new Vector3(237, -43, 0);
                }
                SingleReference.PrizeList[3].gameObject.SetActive(true);
                SingleReference.PrizeList[3].transform.localPosition = new Vector3(-40, -134, 0);
                SingleReference.PrizeList[3].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = string.Format("×{0}", money);
            }
            else
            {
                if (count == 1)
                {
                    SingleReference.PrizeList[0].gameObject.SetActive(true);
                    SingleReference.PrizeList[1].gameObject.SetActive(false);
                    SingleReference.PrizeList[2].gameObject.SetActive(false);
                    SingleReference.PrizeList[0].transform.localPosition = new Vector3(-40, -75, 0);
                }
                else if (count == 2)
                {
                    SingleReference.PrizeList[0].gameObject.SetActive(true);
                    SingleReference.PrizeList[1].gameObject.SetActive(true);
                    SingleReference.PrizeList[2].gameObject.SetActive(false);
                    SingleReference.PrizeList[0].transform.localPosition = new Vector3(-228, -75, 0);
                    SingleReference.PrizeList[1].transform.localPosition = new Vector3(164, -75, 0);
                }
                else if (count == 3)
                {
                    SingleReference.PrizeList[0].gameObject.SetActive(true);
                    SingleReference.PrizeList[1].gameObject.SetActive(true);
                    SingleReference.PrizeList[2].gameObject.SetActive(true);
                    SingleReference.PrizeList[0].transform.localPosition = new Vector3(-320, -75, 0);
                    SingleReference.PrizeList[1].transform.localPosition = new Vector3(-40, -75, 0);
                    SingleReference.PrizeList[2].transform.localPosition = new Vector3(237, -75, 0);
                }
                SingleReference.PrizeList[3].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Reloads both Lua modules before switching to the Game scene, then stops this client from
    /// handling messages.
    /// </summary>
    public void EnterGame()
    {
        GameManager.ReloadLua("import/game");
        GameManager.ReloadLua("import/system");
        SceneManager.LoadScene("Game", LoadSceneMode.Single);
        GaldeTro.Net.Client.Instance.handleMsg = false;
    }
    /// <summary>
    /// Opens the shop, clears BuyItem and fills all three offers with icon, a label of name, type
    /// text from Core.ItemTypeTrans and price, and a scrolled-to-top description; each item id must
    /// be a key in ItemList.
    /// </summary>
    public void SetShop(int item1, int price1, int item2, int price2, int item3, int price3)
    {
        SingleReference.ShopWindow.gameObject.SetActive(true);
        Instance.BuyItem = 0;
        SingleReference.ShopItems[0].Find("E1").GetComponent<Image>().sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", item1));
        SingleReference.ShopItems[1].Find("E1").GetComponent<Image>().sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", item2));
        SingleReference.ShopItems[2].Find("E1").GetComponent<Image>().sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", item3));
        SingleReference.ShopItemLable[0].text = string.Format("{0}（{1}） 售价：{2}", SingleReference.ItemList[(short)item1].name, Core.ItemTypeTrans(SingleReference.ItemList[(short)item1].type), price1);
        SingleReference.ShopItemLable[1].text = string.Format("{0}（{1}） 售价：{2}", SingleReference.ItemList[(short)item2].name, Core.ItemTypeTrans(SingleReference.ItemList[(short)item2].type), price2);
        SingleReference.ShopItemLable[2].text = string.Format("{0}（{1}） 售价：{2}", SingleReference.ItemList[(short)item3].name, Core.ItemTypeTrans(SingleReference.ItemList[(short)item3].type), price3);
        SetShopTipText(0, SingleReference.ItemList[(short)item1].info);
        SetShopTipText(1, SingleReference.ItemList[(short)item2].info);
        SetShopTipText(2, SingleReference.ItemList[(short)item3].info);
    }

    /// <summary>
    /// Opens the hero choice and places one card per hero in rows of five spaced 300 apart: heroes
    /// 0 to 4 at y 0, later ones at y -300 from x 0, so hero 7 sits at (600, -300). Each card is
    /// also added to HeroList.
    /// </summary>
    public void ChooseHero(string tip, string[] heros)
    {
        SingleReference.ChooseHeroWindow.SetActive(true);
        SingleReference.HeroTip.text = tip;
        Player.MapChoose = true;
        for (var i = 0; i < heros.Length; i++)
        {
            var player = Create(heros[i], SingleReference.HeroListObj);
            if (i > 4)
            {
                player.transform.localPosition = new Vector3((i - 5) * 300, -300, 0);
            }
            else
            {
                player.transform.localPosition = new Vector3(i * 300, 0, 0);
            }
            SingleReference.HeroList.Add(player);
        }
    }
    /// <summary>
    /// Sizes the offer's text content to the preferred height plus 100 and scrolls it to the top.
    /// </summary>
    private void SetShopTipText(int index, string text)
    {
        SingleReference.ShopWindowText[index].text = text;
        SingleReference.ShopWindowContent[index].sizeDelta = new Vector2(SingleReference.ShopWindowContent[index].sizeDelta.x, SingleReference.ShopWindowText[index].preferredHeight + 100);
        SingleReference.ShopWindowSW[index].normalizedPosition = new Vector2(0, 1);
    }
    /// <summary>
    /// Hides the equipment and RongHe windows first so the tip window is shown on its own.
    /// </summary>
    public void SetTipWindow(string text)
    {
        SingleReference.EquipWindow.gameObject.SetActive(false);
        SingleReference.RongHeWindow.gameObject.SetActive(false);
        SingleReference.TipWindow.SetActive(true);
        SingleReference.TipWindowText.text = text;
        SingleReference.TipWindowContent.sizeDelta = new Vector2(SingleReference.TipWindowContent.sizeDelta.x, SingleReference.TipWindowText.preferredHeight + 100);
        SingleReference.TipWindowSW.normalizedPosition = new Vector2(0, 1);
    }

    /// <summary>
    /// Builds one hero card from PlayerPrefab; SetParent with false keeps local coordinates, so
    /// ChooseHero's localPosition values apply directly. The card is reset to skin 0 and the
    /// default image, made selectable, scaled to 0.7 and gets its HpBack shown.
    /// </summary>
    private Player Create(string hero, Transform parent)
    {
        var player = Instantiate(SingleReference.PlayerPrefab);
        player.transform.SetParent(parent, false);
        player.Skin = 0;
        player.m_Image.sprite = Asset.GetAsset<Sprite>("img/player/default");
        player.SetHero(hero);
        player.m_CardCountObj.SetActive(false);
        player.m_Mask.SetActive(false);
        player.Selectable = true;
        player.gameObject.SetActive(true);
        player.transform.SetAsLastSibling();
        player.SetChooseTip(null);
        player.herocache = null;
        player.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        player.transform.Find("HpBack").gameObject.SetActive(true);
        return player;
    }
    /// <summary>
    /// Leaves the map screen through Core.LoadScene.
    /// </summary>
    public void Exit()
    {
        Core.LoadScene("Menu");
    }
}
