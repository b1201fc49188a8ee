/*
 * A clickable seat head. OnClick highlights it, clears the highlight on other heads of the same
 * Mode and passes Seat to ClickEvent; clicking a head that is already selected does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerHead : MonoBehaviour, IPointerClickHandler
{
    public Image Back;
    public Image Hero;
    public int Seat;
    public CreatePlayerHeadMode Mode;
    public Action<int> ClickEvent;
    public bool IsSelect;

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    public void OnClick()
    {
        if(IsSelect)
        {
            return;
        }
        Back.sprite = SystemGame.Instance.PlayerHeadSelect;
        foreach (PlayerHead head in ExtraInfoWindow.Instance.HeadList)
        {
            // Heads of a different Mode keep their state, so the info selection and the log
            // selection stay independent.
            if (head.Mode == Mode && head != this)
            {
                head.Back.sprite = SystemGame.Instance.PlayerHeadBack;
                head.IsSelect = false;
            }
        }
        ClickEvent.Invoke(Seat);
        IsSelect = true;
    }
}
