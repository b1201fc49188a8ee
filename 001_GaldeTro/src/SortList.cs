/*
 * A selectable sort entry: a click toggles IsSelect when CanSelect is set. Each change shows or
 * hides the child "Image" and counts selections across SystemGame's SortLists to enable the
 * confirm button.
 */
using GaldeTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SortList : MonoBehaviour, IPointerClickHandler
{
    public byte Index;
    public bool CanSelect;

    private bool isSelect;

    public bool IsSelect
    {
        get => isSelect;
        set
        {
            isSelect = value;
            if (isSelect)
            {
                transform.Find("Image").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("Image").gameObject.SetActive(false);
            }
            int count = 0;
            foreach (SortList list in SystemGame.Instance.Reference.SortLists)
            {
                if (list.isSelect) count++;
            }
            // Confirm is enabled once the count reaches ControlRange.x; e.g. x = 2 needs two
            // selected entries.
            if (count >= Window.Instance.ControlRange.x) Window.Instance.ConfirmButton.interactable = true;
            else Window.Instance.ConfirmButton.interactable = false;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!CanSelect) return;
        var window = Window.Instance;
        int count = 0;
        foreach (SortList list in SystemGame.Instance.Reference.SortLists)
        {
            if (list.isSelect) count++;
        }
        // Deselecting is always allowed; selecting is refused once ControlRange.y entries are
        // already selected.
        if (!(count >= window.ControlRange.y && !IsSelect)) IsSelect = !IsSelect;
    }
}
