/*
 * MenuObject gives menu scripts the ReferenceMenu held by SystemMenu.Instance. MenuPlayer shows a
 * player's avatar and name. Clicking a friend entry while the room window is open and a room
 * exists sends an invite, then sets a cooldown shared by every entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GaldeTro;
using Google.Protobuf;

#pragma warning disable CS0169, CS0108

public class MenuObject : MonoBehaviour
{
    public ReferenceMenu Reference { get => SystemMenu.Instance.Reference; }
}

public class MenuPlayer : MonoBehaviour, IPointerClickHandler
{
    public Image Head;
    public TextMeshProUGUI Name;
    public GameObject Yes;
    /// <summary>
    /// A click acts only when this is at or below 0; a sent invite sets it to 0.5.
    /// </summary>
    public static float InviteTime;

    private int headId;

    private void Awake()
    {
        HeadId = -2;
        Name.text = "";
        Yes.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (InviteTime <= 0)
        {
            if (friend)
            {
                if (SystemMenu.Instance.Reference.RoomWindow.activeSelf && SystemMenu.Instance.roomId > 0)
                {
                    bool success = false;
                    // Only the first line of Name.text is sent; e.g. "abc\nxyz" sends "abc".
                    if (Name.text.IndexOf('\n') < 0)
                    {
                        Core.Send(Core.CreateMessage(RequestTitle.Other, 24, new int[] { SystemMenu.Instance.roomId }, new float[0], new string[] { Name.text }));
                        success = true;
                    }
                    else
                    {
                        Core.Send(Core.CreateMessage(RequestTitle.Other, 24, new int[] { SystemMenu.Instance.roomId }, new float[0], new string[] { Name.text[..Name.text.IndexOf('\n')] }));
                        success = true;
                    }
                    if (success) InviteTime = 0.5f;
                }
            }
        }
    }

    public bool friend;
    public int HeadId
    {
        get => headId;
        // The value must be a key in HeadList, and that table must already be built.
        set
        {
            headId = value;
            Head.sprite = Asset.GetAsset<Sprite>("img/head/" + SystemMenu.Instance.Reference.HeadManager.HeadList[headId]);
        }
    }
}
