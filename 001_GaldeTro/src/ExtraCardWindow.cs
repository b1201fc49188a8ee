/*
 * A window that lists one card collection. UpdateWindow returns its previous Card objects to the
 * cache, rebuilds them from List, and then lays them out in CardList slot order.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ExtraCardWindow : ExtraWdBase
{
    public List<CardInfo> List;
    public CardList CardList;
    public TextMeshProUGUI NameText;
    public bool VisualCard;
    public bool visual = true;

    public override void UpdateWindow()
    {
        base.UpdateWindow();
        // Old cards go back to the cache first, so repeated updates don't stack copies.
        foreach (Card card in CardList.list)
        {
            Cache.Instance.Destroy(card);
        }
        CardList.list.Clear();
        for (int i = 0; i < List.Count; i++)
        {
            // Null entries are skipped. With VisualCard, only cards visible to the local player
            // are shown, and with visual false they are shown face down.
            if (List[i] != null)
            {
                if (!VisualCard || List[i].IsVisual(Room.Instance.Self))
                {
                    Card c = Cache.Instance.Create(List[i], CardList.m_CardList);
                    c.Status = CardStatus.None;
                    c.CardList = CardList;
                    if (!visual)
                    {
                        c.SetCardBack();
                    }
                    CardList.list.Add(c);
                }
            }
        }
        for(int i = 0; i < List.Count; i++)
        {
            if (List[i] != null)
            {
                Vector2 pos = CardList.GetPos(i);
                int index = -1;
                for (int j = 0; j < CardList.list.Count; j++)
                {
                    if (CardList.list[j].Id == List[i].Id)
                    {
                        index = j;
                    }
                }
                if (index >= 0)
                {
                    CardList.list[index].transform.localPosition = pos;
                }
            }
        }
        ResetCardPos();
    }

    /// <summary>
    /// Puts the shown cards in consecutive slots, so null or hidden entries leave no gaps.
    /// </summary>
    private void ResetCardPos()
    {
        for (int i = 0; i < CardList.list.Count; i++)
        {
            CardList.list[i].transform.localPosition = CardList.GetPos(i);
        }
    }
}
