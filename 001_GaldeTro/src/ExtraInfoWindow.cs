/*
 * Runs a side panel with two areas: per-seat info windows kept in Cache, and the game log kept in
 * RecordList. AddInfo, RemoveInfo and the update methods change a seat's windows, then
 * ResetWindowPos restacks the seat chosen through the info player heads. AddLine appends log text,
 * and SetRecordText shows the log for the seat chosen through the record heads. Cache must already
 * hold a list for a seat before its windows are added or read, or the dictionary indexer throws.
 * InitRecordList must create an entry for index 0 and one for each seat before AddLine runs.
 */
using GaldeTro;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

public class ExtraInfoWindow : MonoBehaviour
{
    public static ExtraInfoWindow Instance;
    public ExtraCardWindow ExtraCardWindowPrefab;
    public ExtraStatusWindow ExtraStatusWindowPrefab;
    public PlayerHead PlayerHead;
    public Transform m_HeadList;
    public Transform m_RecordHeadList;
    public TextMeshProUGUI RecordText;
    public RectTransform RecordContent;
    public RectTransform InfoContent;
    public ScrollRect Record;
    public ScrollRect Info;

    /// <summary>
    /// Seat whose log is shown; 0 is the combined log.
    /// </summary>
    private int RecordIndex;
    //true:日志上滑到底以后始终保持在底部
    public bool SetRecord = true;
    /// <summary>
    /// Index 0 collects every line; index i collects the lines that name seat i.
    /// </summary>
    private List<string> RecordList = new List<string>();
    public Dictionary<int, List<ExtraWdBase>> Cache;

    /// <summary>
    /// Seat whose info windows are shown.
    /// </summary>
    private int InfoIndex = 1;
    private Vector2 StartPos = new Vector2(508f,130f);
    public List<PlayerHead> HeadList = new List<PlayerHead>();
    /// <summary>
    /// Vertical gap between stacked info windows.
    /// </summary>
    private float Range = 3f;
    #region 紧急信息区

    public void InitRecordList(int count)
    {
        for(int i = 0;i < count;i++)
        {
            RecordList.Add("");
        }
        RecordIndex = 0;
    }

    private void Awake()
    {
        Instance = this;
        Cache = new Dictionary<int, List<ExtraWdBase>>();
        // Dragging the log turns off auto-scroll until a record head is clicked again.
        Record.GetComponent<Drag>().Func = () =>
        {
            SetRecord = false;
        };
    }

    public void Init()
    {
        ResetWindowPos(InfoIndex);
    }

    public void AddInfo(int seat, string name, string text)
    {
        ExtraStatusWindow window = Instantiate(ExtraStatusWindowPrefab, InfoContent);
        window.Name = name;
        window.Text = text;
        window.UpdateWindow();
        Cache[seat].Add(window);
        ResetWindowPos(InfoIndex);
    }

    public void AddInfo(int seat, string name, List<CardInfo> cards, bool visual = true)
    {
        ExtraCardWindow window = Instantiate(ExtraCardWindowPrefab, InfoContent);
        window.Name = name;
        window.NameText.text = name.GetTrans();
        window.List = cards;
        // Cards are shown face down when visual is false and the seat's team is not visible, or
        // when the name is in HeroManager's HideExtra list.
        if ((!visual && !Room.Instance.IsTeamVisual(seat)) || HeroManager.Instance.HideExtra.Contains(name))
        {
            window.visual = false;
        }
        // "vhand" lists a player's revealed cards, so only cards visible to the local player are
        // drawn, and the title uses the hero's name.
        if (name == "vhand")
        {
            window.VisualCard = true;
            window.NameText.text = Room.Instance.PlayerList[seat].Hero.GetTrans() + "的明置牌";
        }
        Cache[seat].Add(window);
        ResetWindowPos(InfoIndex);
    }

    private void SetRecordPosInit()
    {
        if (!SetRecord)
        {
            return;
        }
        // (0, 0) scrolls to the bottom of the log.
        Record.normalizedPosition = new Vector2(0,0);
    }

    public void AddLine(string text)
    {
        var tt = GaldeTro.Core.TransTip(text);
        // A line goes to seat i's log when it contains the marker -<p{i}>-, and always to the
        // combined log. Example: a line containing -<p2>- is added to RecordList[2] and
        // RecordList[0].
        for (int i = 1; i <= Room.Instance.PlayerNum; i++)
        {
            if (text.IndexOf(string.Format("-<p{0}>-",i))>=0)
            {
                RecordList[i] += "\n";
                RecordList[i] += tt;
            }
        }
        RecordList[0] += "\n";
        RecordList[0] += tt;
        SetRecordText();
    }

    public void SetRecordText()
    {
        RecordText.text = RecordList[RecordIndex];
        StartCoroutine(_SetRecordText());
    }

    private IEnumerator _SetRecordText()
    {
        // Waits one frame so TextMeshPro has laid out the new text before renderedHeight is read.
        yield return null;
        RecordContent.sizeDelta = new Vector2(0, RecordText.renderedHeight + 100);
        SetRecordPosInit();
    }

    public void RemoveInfo(int seat, string name)
    {
        ExtraWdBase extraWd = null;
        foreach(var window in Cache[seat])
        {
            if(window.Name == name)
            {
                extraWd = window;
                // Breaking right after Remove keeps the foreach from continuing over the changed
                // list.
                Cache[seat].Remove(window);
                break;
            }
        }
        if(extraWd == null)
        {
            return;
        }
        ResetWindowPos(InfoIndex);
        Destroy(extraWd.gameObject);
    }

    public void SetAllInfoTemp(int seat, bool active)
    {
        foreach (var window in Cache[seat])
        {
            window.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Hides every seat's windows, then stacks the given seat's windows downward from StartPos.y,
    /// each one Height plus Range below the last. Example: heights 50 and 80 place them at 130 and
    /// 77 and leave pos at -6, an extent of 136. If the content is shorter than that, it becomes
    /// max(186, 300) = 300 high; the content never shrinks here.
    /// </summary>
    public void ResetWindowPos(int seat)
    {
        foreach(var list in Cache.Values)
        {
            for(int i = 0;i < list.Count; i++)
            {
                list[i].gameObject.SetActive(false);
            }
        }

        float pos = StartPos.y;
        for(int i = 0; i < Cache[seat].Count; i++)
        {
            Cache[seat][i].gameObject.SetActive(true);
            Cache[seat][i].transform.localPosition = new Vector2(StartPos.x, pos);
            pos -= Cache[seat][i].Height;
            pos -= Range;
        }
        if(StartPos.y - pos > InfoContent.sizeDelta.y)
        {
            InfoContent.sizeDelta = new Vector2(0, Mathf.Max(StartPos.y - pos + 50, 300));
        }
    }

    /// <summary>
    /// Returns false without restacking when no window has this name, so the caller can add one
    /// instead.
    /// </summary>
    public bool UpdateStatusInfo(int seat, string name, string text)
    {
        bool found = false;
        foreach (ExtraWdBase window in Cache[seat])
        {
            if (window.Name == name)
            {
                // The matching window must be an ExtraStatusWindow, or this cast throws.
                ExtraStatusWindow w = (ExtraStatusWindow)window;
                w.Text = text;
                w.UpdateWindow();
                found = true;
                break;
            }
        }
        if (found)
        {
            ResetWindowPos(InfoIndex);
        }
        return found;
    }

    public void UpdateInfo(int seat,string name)
    {
        foreach (ExtraWdBase window in Cache[seat])
        {
            if (window.Name == name)
            {
                window.UpdateWindow();
                break;
            }
        }
        ResetWindowPos(InfoIndex);
    }

    #endregion

    #region 玩家头像区

    /// <summary>
    /// Builds one head per player under m_PlayerList, 110 units apart. With index 0, a seat-0 head
    /// is added at the top and the others shift down one slot; in Record mode that head shows the
    /// combined log and is selected at once. Otherwise, the head whose seat equals index is
    /// selected.
    /// </summary>
    public void CreatePlayerHead(Transform m_PlayerList, int index, CreatePlayerHeadMode mode)
    {
        if(index == 0)
        {
            PlayerHead head0 = Instantiate(PlayerHead, m_PlayerList);
            head0.transform.localPosition = new Vector2(0, 0);
            head0.Mode = mode;
            head0.Seat = 0;
            HeadList.Add(head0);
            if (mode == CreatePlayerHeadMode.Record)
            {
                head0.Hero.gameObject.SetActive(false);
                head0.ClickEvent = (seat) =>
                {
                    RecordIndex = seat;
                    SetRecord = true;
                    SetRecordText();
                };
                head0.OnClick();
            }
        }

        for (int i = 1; i <= Room.Instance.PlayerList.Count; i++)
        {
            var player = Room.Instance.PlayerList[i];
            PlayerHead head = Instantiate(PlayerHead, m_PlayerList);
            head.transform.localPosition = new Vector2(0, index == 0 ? -110 * i : -110 * (i-1));
            head.Mode = mode;
            head.Seat = i;
            HeadList.Add(head);
            switch (mode)
            {
                case CreatePlayerHeadMode.Info:
                    head.ClickEvent = (seat) =>
                    {
                        InfoIndex = seat;
                        ResetWindowPos(seat);
                    };
                    break;
                case CreatePlayerHeadMode.Record:
                    head.ClickEvent = (seat) =>
                    {
                        RecordIndex = seat;
                        SetRecord = true;
                        SetRecordText();
                    };
                    break;
            }
            if (index == i)
            {
                head.OnClick();
            }
        }
    }
    #endregion
}
