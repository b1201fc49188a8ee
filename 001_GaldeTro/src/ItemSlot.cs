/*
 * Routes clicks on item slots either to the server or into the two-target RongHe selection, by
 * IsRongHe state. A grid slot in state 1 puts its item into the first open target (state 2) among
 * SingleReference.RongHe1 and RongHe2, storing Index + 1 in SingleManager so that 0 means empty,
 * and switches that target to state 3. Clicking a filled target (state 3) empties it again. A
 * normal slot (state 0) sends a message, throttled by a half-second cooldown that Update counts
 * down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GaldeTro;

public class ItemSlot : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Seconds left before a normal click is accepted; it starts at 0.5, so clicks in the first
    /// half second after load are ignored too.
    /// </summary>
    private float time = 0.5f;
    public byte Index;

    // 0:正常 1：装备顶部 2：装备未安置 3：装备已安置
    public byte IsRongHe;

    void Update()
    {
        if (time > 0) time -= Time.deltaTime;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsRongHe > 0)
        {
            // 合成
            var single = SingleManager.Instance.SingleReference;
            if (IsRongHe == 1)
            {
                // 装备未安置
                if (single.RongHe1.IsRongHe == 2 && SingleManager.Instance.RongHe1 != Index + 1 && SingleManager.Instance.RongHe2 != Index + 1)
                {
                    SingleManager.Instance.RongHe1 = (short)(Index + 1);
                    // The sprite comes from the item id held in SingleManager.item at this Index,
                    // not from the slot number.
                    single.RongHe1.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", SingleManager.Instance.item[Index]));
                    single.RongHe1.IsRongHe = 3;
                }
                else if (single.RongHe2.IsRongHe == 2 && SingleManager.Instance.RongHe2 != Index + 1 && SingleManager.Instance.RongHe1 != Index + 1)
                {
                    SingleManager.Instance.RongHe2 = (short)(Index + 1);
                    single.RongHe2.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>(string.Format("img/item/{0}", SingleManager.Instance.item[Index]));
                    single.RongHe2.IsRongHe = 3;
                }
            }
            else if (IsRongHe == 3)
            {
                // Any state-3 slot that is not RongHe1 is treated as RongHe2.
                if (this == single.RongHe1)
                {
                    SingleManager.Instance.RongHe1 = 0;
                    GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/map/item");
                    IsRongHe = 2;
                }
                else
                {
                    SingleManager.Instance.RongHe2 = 0;
                    GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/map/item");
                    IsRongHe = 2;
                }
            }

        }
        else
        {
            // The sound and the cooldown reset happen only when the message is actually sent.
            if (time <= 0)
            {
                Core.Send(Core.CreateMessage(9, 6, new int[] { GameManager.op, Index }));
                Core.PlaySE("main/equip");
                time = 0.5f;
            }
        }
    }
}
