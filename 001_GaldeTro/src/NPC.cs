/*
 * Displays an NPC: setting NpcId reads its NPCList entry, split on '_' into a sprite sheet suffix,
 * a sub-sprite index and a display name, loading the "img/map" bundle the first time any NPC needs
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using GaldeTro;

public class NPC : MonoBehaviour
{
    public FaceTo FaceTo;
    public short Pos;
    public UnityEvent WhenAction;

    private int npcid;
    public int NpcId
    {
        set
        {
            npcid = value;
            AssetBundle assetBundle = null;
            // An entry like "3_5_Guard" loads sub-sprite 5 of "actor3" and shows "Guard"; fewer
            // than three parts throws.
            var format = SingleManager.Instance.SingleReference.NPCList[(short)value].Split('_');
            if (!Bundle.data.ContainsKey("img/map"))
            {
                Bundle.AddBundle("img/map");
            }
            assetBundle = Bundle.data["img/map"];
            Image.sprite = assetBundle.LoadAssetWithSubAssets<Sprite>("actor" + format[0])[Convert.ToInt32(format[1])];
            Name.text = format[2];
        }
        get
        {
            return npcid;
        }
    }
    public Image Image;
    public TextMeshProUGUI Name;

}
