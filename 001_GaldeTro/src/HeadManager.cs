/*
 * Builds the ten-avatar picker. Start fills the name table, shows the current avatar and lays out
 * ten buttons, reusing the Head template as the first. Clicking any button starts HeadSend, which
 * acts on the flagged button: it sends the choice, stores it in Data.headId, updates the avatar
 * and closes the window. MenuPlayer also reads HeadList.
 */
using GaldeTro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeadManager : MenuObject
{
    public Dictionary<int, string> HeadList;
    public GameButton Head;
    public Transform m_List;
    private const float rangeX = 214f;
    private const float listY1 = 113f;
    private const float listY2 = -65f;


    public void Start()
    {
        Init();
        Reference.PlayerHead.sprite = Asset.GetAsset<Sprite>("img/head/" + HeadList[Data.headId]);
        for (int i = 0; i < 10; i++)
        {
            GameButton go = i == 0 ? Head : Instantiate(Head, m_List);
            // Column is i % 5 and row depends on i > 4; e.g. i = 7 gives x = -428 + 2 * 214 = 0
            // and y = -65.
            go.transform.localPosition = new Vector2(-428 + i % 5 * rangeX, i > 4 ? listY2 : listY1);
            go.name = i.ToString();
            go.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/head/" + HeadList[i]);

            headList[i] = go;
            go.onClick.AddListener(() => StartCoroutine(HeadSend()));
        }
    }
    private IEnumerator HeadSend()
    {
        yield return null;
        Core.PlaySE("main/button2");
        for (int i = 0; i < 10; i++)
        {
            if (headList[i].IsClick)
            {
                Core.Send(Core.CreateMessage(RequestTitle.Other, 8, i));
                Data.headId = i;
                Reference.PlayerHead.sprite = Asset.GetAsset<Sprite>("img/head/" + HeadList[i]);
            }
            // Every flag is cleared, so a stale IsClick cannot select a second avatar later.
            headList[i].IsClick = false;
        }
        Reference.ReheadWindow.gameObject.SetActive(false);
    }

    private void Init()
    {
        // Builds the table only once. Keys -2 and -1 sit outside the ten buttons; MenuPlayer uses
        // -2 in Awake.
        if (HeadList != null) return;
        HeadList = new Dictionary<int, string>
        {
            { -2, "none" },
            { -1, "empty" },
            { 0, "zhaoyun" },
            { 1, "wu_zhugeliang" },
            { 2, "shen_machao" },
            { 3, "ying_zhouyu" },
            { 4, "chenshi" },
            { 5, "jie_daqiao" },
            { 6, "zhenji_1" },
            { 7, "caojinyu" },
            { 8, "yue_caiwenji" },
            { 9, "baosanniang" }
        };
    }

    GameButton[] headList = new GameButton[10];
}
