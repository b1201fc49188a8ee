/*
 * Base for info-panel windows: Name keys their lookups, and Height drives their stacking.
 */
using UnityEngine;

public class ExtraWdBase : MonoBehaviour
{
    public float Height;
    public string Name;

    public virtual void UpdateWindow()
    {
    }

}
