/*
 * Pools card objects so they can be reused instead of rebuilt. Destroy stops a card's running
 * animation on its owning list, detaches it from that list and parks it inactive under this object
 * in a queue. Create takes the oldest queued card, or instantiates the prefab when the queue is
 * empty, reparents it, assigns its data and resets every overlay and flag. Instance is set in
 * Awake, so both calls need that to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cache : MonoBehaviour
{
    public static Cache Instance;
    private Queue<Card> cardQueue=new Queue<Card>();
    private void Awake()
    {
        Instance=this;
    }
    public bool Contains(Card card)
    {
        return cardQueue.Contains(card);
    }
    public void Destroy(Card card)
    {
        // Outside a game, cards are neither stopped nor pooled.
        if(!GameManager.InGame)return;
        if (card.cardAnim!=null&&card.CardList!=null)
        {
            card.CardList.StopCoroutine(card.cardAnim);
            card.cardAnim=null;
        }
        card.CardList=null;

        // A card that is already queued is not enqueued a second time; only its ConvertName is
        // logged.
        if (cardQueue.Contains(card))
        {
            Debug.Log(card.ConvertName);
            return;
        }
        cardQueue.Enqueue(card);
        card.transform.SetParent(transform,false);
        card.gameObject.SetActive(false);
        
    }
    public Card Create(CardInfo card, Transform parent)
    {
        Card result;
        if (cardQueue.Count > 0)
        {
            result = cardQueue.Dequeue();
        }
        else
        {
            // The pool is empty here, so a fresh card comes from the prefab held by CardManager.
            result = Instantiate(SystemGame.Instance.CardManager.CardPrefab);

        }
        result.transform.SetParent(parent,false);
        result.Info = card;
        // The Info setter has already run. For a sha card the display name follows its nature, for
        // example Fire gives huosha. The ConvertName setter treats such a match as no conversion
        // and hides the badge.
        if (result.Name != "sha")
            result.ConvertName = result.Name;
        else if (card.Nature == Nature.Thunder)
            result.ConvertName = "leisha";
        else if (card.Nature == Nature.Fire)
            result.ConvertName = "huosha";
        else if (card.Nature == Nature.Stab)
            result.ConvertName = "cisha";
        else result.ConvertName = "sha";
        result.Status = CardStatus.None;
        result.m_Mask.SetActive(false);
        result.SetSelect(false);
        result.SetAlpha(1);
        result.gameObject.SetActive(true);
        result.transform.SetAsLastSibling();
        result.IsRemove=false;
        result.m_Mark.SetActive(false);
        result.m_Tip.SetActive(false);
        result.m_TipText.gameObject.SetActive(false);
        result.m_Convert.SetActive(false);
        result.CardList=null;
        // A non-empty conversion stored in the data then overrides the name chosen above, again
        // mapping sha to its variant by the data's Nature.
        if(card.ConvertName!=null&&card.ConvertName!="")
        {
            if(card.ConvertName=="sha")
            {
                switch (card.Nature)
                {
                    case Nature.Thunder:
                        result.ConvertName = "leisha";
                        break;
                    case Nature.Fire:
                        result.ConvertName = "huosha";
                        break;
                   case Nature.Stab:
                        result.ConvertName = "cisha";
                        break;
                    default:
                        result.ConvertName = "sha";
                        break;
                   
                }
            }
            else
                result.ConvertName=card.ConvertName;
        }
        return result;
    }
}
