/*
 * Unity Button that sets IsClick on each click, through a listener added in Awake, so other code
 * can poll it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButton : Button
{
    public bool IsClick;
    public int argi;
    public string args;
    public bool argb;

    public void OnClick()
    {
        IsClick = true;
    }

    protected override void Awake()
    {
        base.Awake();
        onClick.AddListener(OnClick);
    }
}
