/*
 * Handles clicks on an equipment slot, which plays one of two roles chosen by IsShop. A shop slot
 * records the item id parsed from its parent object's name into SingleManager.BuyItem and moves
 * the selection highlight to itself among the E1 children of ShopItems. An equipped slot moves the
 * highlight among Equips and fills the equipment tip window with the item's name, a slot-type
 * label and its info, looked up in ItemList by Id, which SingleManager.SetEquip writes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class EquipSlot : MonoBehaviour, IPointerClickHandler
{
    public bool IsShop;
    public GameObject Select;
    public short Id;
    private bool isSelect;
    /// <summary>
    /// Setting this also shows or hides the Select object, so Select must be assigned before the
    /// first click.
    /// </summary>
    public bool IsSelect
    {
        set
        {
            isSelect = value;
            if (value) Select.SetActive(true);
            else Select.SetActive(false);
        }
        get
        {
            return isSelect;
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        var single = SingleManager.Instance.SingleReference;
        if (IsShop)
        {
            // The parent's name must be numeric text within Int16 range or Convert throws; a
            // parent named "3" gives BuyItem 3.
            SingleManager.Instance.BuyItem = Convert.ToInt16(transform.parent.name);
            foreach(var t in single.ShopItems)
            {
                var e1 = t.Find("E1").GetComponent<EquipSlot>();
                if (e1.IsSelect) e1.IsSelect = false;
            }
            IsSelect = true;
            return;
        }

        foreach (var t in single.Equips)
        {
            var e1 = t.GetComponent<EquipSlot>();
            if (e1.IsSelect) e1.IsSelect = false;
        }
        IsSelect = true;
        // Id 0, which SetEquip stores for an emptied slot, takes the empty-slot branch; type 1 or
        // any unmatched type keeps the first label.
        if (Id > 0)
        {
            var text = "武器";
            switch (single.ItemList[Id].type)
            {
                case 2:
                    text = "头/盾";
                    break;
                case 3:
                    text = "身体";
                    break;
                case 4:
                    text = "腿部";
                    break;
                case 5:
                    text = "饰品";
                    break;
            }
            single.EquipTitle.text = single.ItemList[Id].name + "（" + text + "）";
            SetEquipText(single.ItemList[Id].info);
        }
        else
        {
            single.EquipTitle.text = "空装备";
            SetEquipText("此装备栏为空，点击下方装备可装备至装备栏");
        }
    }
    private void SetEquipText(string text)
    {
        var single = SingleManager.Instance.SingleReference;
        single.EquipTipWindowText.text = text;
        // Content height becomes the text's preferred height plus 30 so the scroll view spans all
        // of it, and (0, 1) scrolls back to the top for each item.
        single.EquipTipWindowContent.sizeDelta = new Vector2(single.EquipTipWindowContent.sizeDelta.x, single.EquipTipWindowText.preferredHeight + 30f);
        single.EquipTipWindowSW.normalizedPosition = new Vector2(0, 1);
    }
}
