/*
 * Lets the player mark identities. Clicking a player's own mark stores that player in the static
 * SetPlayer, which all instances share, and opens the single identity window beside it. Clicking
 * an option in that window (WindowIden 1 to 3) applies it to SetPlayer and closes the window.
 */
using Google.Protobuf;
using UnityEngine;
using UnityEngine.EventSystems;

public class Iden : MonoBehaviour, IPointerClickHandler
{
    public static Player SetPlayer;
    public Player Player;
    public int WindowIden;
    public void OnPointerClick(PointerEventData eventData)
    {
        if (WindowIden > 0 && SetPlayer != null)
        {
            // WindowIden 1 maps to "none" and 3 to "fan"; any other positive value, such as 2,
            // keeps "zhong".
            string iden = "zhong";
            if (WindowIden == 1) iden = "none";
            else if (WindowIden == 3) iden = "fan";
            SetPlayer.SetIdentity(iden, false);
            SystemGame.Instance.Reference.SetIdenWindow.gameObject.SetActive(false);
        }
        else
        {
            SetPlayer = Player;
            // The window is placed at the player's local position shifted by (-2, 28).
            SystemGame.Instance.Reference.SetIdenWindow.localPosition = Player.transform.localPosition + new Vector3(-2, 28, 0);
            SystemGame.Instance.Reference.SetIdenWindow.gameObject.SetActive(true);
        }
    }
}
