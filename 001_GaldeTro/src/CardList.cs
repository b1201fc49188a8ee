/*
 * Lays cards out left to right in a strip of width length inside m_CardList, which can be
 * recentred every half second. When a card is selected, the cards next to it are spread 100 apart
 * and the rest are squeezed into the space left. Each move is a CardManager.CardAnim coroutine
 * stored on the Card and started on this component, so a new move stops the previous one.
 */
using GaldeTro;
using Google.Protobuf;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardList : MonoBehaviour
{
    /// <summary>
    /// List order is layout order: entry i sits at i * RealRange in m_CardList's local space.
    /// </summary>
    public List<Card> list = new List<Card>();
    public Transform m_CardList;
    public const float range = 160;
    public float length;
    public bool center;
    public bool selectAdd;
    private const float adjustRange = 100;
    private const float minAdjustRange = 5;
    private const float selectAddRange = 20;
    /// <summary>
    /// Number of full 160 steps that fit in length, for example 800 / 160 = 5.
    /// </summary>
    public int MaxCard { get { return (int)(length / range); } }
    /// <summary>
    /// Spacing shrinks when the cards would overrun length. For example, 8 cards with length 800:
    /// 160 * 7 = 1120 &gt; 800, so the spacing is 800 / 7 ≈ 114.3. With 0 or 1 card the test fails,
    /// so there is no division by zero.
    /// </summary>
    public float RealRange
    {
        get
        {
            if (range * (list.Count - 1) > length) return length / (list.Count - 1);
            else return range;
        }
    }
    private Coroutine adjustAnim;
    /// <summary>
    /// Snaps the container so the middle card is at x = 0. For example, 3 cards at 160 give an
    /// offset of -160.
    /// </summary>
    private void OnEnable()
    {
        if (center)
        {
            if (list.Count == 0) m_CardList.transform.localPosition = Vector2.zero;
            else m_CardList.transform.localPosition = new Vector2(-RealRange * (list.Count - 1) / 2, 0);
        }
    }
    /// <summary>
    /// Snaps once, then every 0.5 s restarts a 0.3 s tween to the centred offset while center stays
    /// true. If center is false when this starts, the loop never runs.
    /// </summary>
    IEnumerator Start()
    {
        Coroutine anim = null;
        OnEnable();
        while (center)
        {
            if (list.Count == 0)
            {
                if (anim != null) StopCoroutine(anim);
                anim = StartCoroutine(Core.TransformAnim(m_CardList, Vector2.zero, 0.3f));
            }
            else
            {
                if (anim != null) StopCoroutine(anim);
                anim = StartCoroutine(Core.TransformAnim(m_CardList, new Vector2(-RealRange * (list.Count - 1) / 2, 0), 0.3f));
            }
            yield return Config.wait_0_5s;
        }
    }
    /// <summary>
    /// Cards not in the list are ignored, and any running selection layout is stopped first.
    /// </summary>
    public void OnCardSelect(Card card)
    {
        int i = list.IndexOf(card);
        if (list.IndexOf(card) < 0) return;
        if (adjustAnim != null) StopCoroutine(adjustAnim);
        adjustAnim = StartCoroutine(SelectAnim(i));
    }
    public void StopSelectAnim()
    {
        if (adjustAnim != null) StopCoroutine(adjustAnim);
    }

    IEnumerator SelectAnim(int index)
    {
        // Spacing wider than 100, or fewer than 4 cards, needs no spreading, so every card gets
        // its plain position.
        if (RealRange > adjustRange || list.Count < 4)
        {
            for (int i = 0; i < list.Count; i++)
            {
                StartCardAnim(list[i], GetPos(i, selectAdd && list[i].Status == CardStatus.Select));
            }
            yield break;
        }

        bool small = false;
        // small is set when five 100 gaps plus 5 per card beyond six exceed length, and it narrows
        // the spread window.
        if (adjustRange * 5 + minAdjustRange * Mathf.Max(list.Count - 6, 0) > length) small = true;

        yield return null;

        // left and right are clamped so the window never reaches past either end of the list.
        int left = small ? 1 : 2;
        int right = small ? 2 : 3;
        if (left > index) left = index;
        if (index + right >= list.Count) right = list.Count - 1 - index;

        Vector2 pos = GetPos(index, selectAdd && list[index].Status == CardStatus.Select);
        // step is the gap for the cards before the window, chosen so the selected card keeps its
        // plain x. It is never below 5.
        float step = Mathf.Max(minAdjustRange, (pos.x - left * adjustRange) / Mathf.Max(1, index - left));

        float position = 0;

        // leftSpace checks whether, after the window, at least 5 per trailing gap is still left
        // before length.
        bool leftSpace = length - pos.x - right * adjustRange > minAdjustRange * Mathf.Max(1, list.Count - 1 - index - right);

        // Worked example: 10 cards, length 800, spacing 88.9, index 4, so left is 2 and right is
        // 3. step is 77.8, and cards 0–1 land at 0 and 77.8. Cards 2–6 land at 155.6 to 555.6, 100
        // apart, with card 4 still at 355.6. step2 is 72.2, so cards 7–9 land at 655.6, 727.8 and
        // 800.
        if (step < minAdjustRange || leftSpace)
        {
            int i = 0;
            for (; i < index - left; i++)
            {
                StartCardAnim(list[i], new Vector2(position, selectAdd && list[i].Status == CardStatus.Select ? selectAddRange : 0));
                position += step;
            }
            for (; i < index + right; i++)
            {
                StartCardAnim(list[i], new Vector2(position, selectAdd && list[i].Status == CardStatus.Select ? selectAddRange : 0));
                position += adjustRange;
            }
            // Spreads the trailing cards over the rest of the width, so the last card ends exactly
            // at length.
            float step2 = (length - position) / Mathf.Max(1, list.Count - 1 - index - right);
            for (; i < list.Count; i++)
            {
                StartCardAnim(list[i], new Vector2(position, selectAdd && list[i].Status == CardStatus.Select ? selectAddRange : 0));
                position += step2;
            }
        }
        else
        {
            // Not enough room on the right, so the layout is built backwards from length. Trailing
            // cards sit 5 apart, the window 100 apart, and the leading cards share what remains
            // down to 0.
            position = length;
            int i = list.Count - 1;
            for (; i > index + right; i--)
            {
                StartCardAnim(list[i], new Vector2(position, selectAdd && list[i].Status == CardStatus.Select ? selectAddRange : 0));
                position -= minAdjustRange;
            }
            for (; i >= index - left; i--)
            {
                StartCardAnim(list[i], new Vector2(position, selectAdd && list[i].Status == CardStatus.Select ? selectAddRange : 0));
                position -= adjustRange;
            }
            step = position / Mathf.Max(1, index - left - 1);
            for (; i >= 0; i--)
            {
                StartCardAnim(list[i], new Vector2(position, selectAdd && list[i].Status == CardStatus.Select ? selectAddRange : 0));
                position -= step;
            }
        }
    }

    public void StartCardAnim(Card card, Vector2 pos)
    {
        // Cards are only animated during a game and while the card is active in the hierarchy.
        if (!GameManager.InGame || !card.gameObject.activeInHierarchy) return;
        if (card.cardAnim != null) StopCoroutine(card.cardAnim);
        card.cardAnim = StartCoroutine(CardManager.Instance.CardAnim(card, pos));
    }

    /// <summary>
    /// Returns the first card whose plain x + 80 (half of range) is at or beyond pos.x. A point
    /// past the last card gives the last index, and an empty list gives -1.
    /// </summary>
    public int GetClickIndex(Vector2 pos)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (pos.x > GetPos(i, false).x + 80) continue;
            return i;
        }
        return list.Count - 1;
    }

    public void Swap(int a, int b)
    {
        Card card = list[a];
        list[a] = list[b];
        list[b] = card;
        // Re-appending every card in list order makes sibling order match list order, so later
        // cards draw on top.
        foreach (Card j in list)
        {
            j.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Uncentred slot position; a selected card is raised by selectAddRange.
    /// </summary>
    public Vector2 GetPos(int index, bool select = false)
    {
        if (select) return new Vector2(index * RealRange, selectAddRange);
        return new Vector2(index * RealRange, 0);
    }
}
