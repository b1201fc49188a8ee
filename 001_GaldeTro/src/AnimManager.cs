using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays the game's effect animations: each AnimType is an animation of that name in the skeleton.
/// </summary>
public class AnimManager : MonoBehaviour
{
    public void PlayAnim(SkeletonGraphic sk, AnimType type, bool loop)
    {
        sk.gameObject.SetActive(true);
        sk.AnimationState.SetAnimation(0, type.ToString(), loop);
    }
}
