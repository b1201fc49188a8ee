// Part of the stand-in of the Unity engine (uGUI, events, pointer handlers, rendering components), not the engine itself.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() => m_Calls.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            if (call != null) m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in m_Calls.ToArray()) ((UnityAction)d)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            if (call != null) m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in m_Calls.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class PointerEventData
    {
        public Camera pressEventCamera { get; internal set; }
        public Vector2 position { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal Camera() { }
    }

    public sealed class Canvas : Behaviour
    {
        internal Canvas() { }
    }

    public class Renderer : Component
    {
        internal Renderer() { }
    }

    /// <summary>Holds the line's points and looks; draws nothing.</summary>
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] internal Vector3[] m_Positions = Array.Empty<Vector3>();
        [SerializeField] internal bool m_UseWorldSpace = true;
        [SerializeField] internal Color m_StartColor = Color.white;
        [SerializeField] internal Color m_EndColor = Color.white;
        [SerializeField] internal float m_StartWidth = 1f;
        [SerializeField] internal float m_EndWidth = 1f;

        internal LineRenderer() { }

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An index out of range is silently ignored; Unity logs an error instead.
            if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
        }

        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point relative to the rectangle's position (no camera, no rotation or scale).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect == null ? Vector3.zero : rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            return rect != null;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] internal bool m_RaycastTarget = true;

        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] internal Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] internal bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    /// <summary>
    /// Clicks never reach onClick here because there is no pointer handler; Unity's Button
    /// implements IPointerClickHandler and invokes onClick when clicked.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] internal bool m_IsOn;
        [SerializeField] internal ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged?.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] internal float m_Value;
        [SerializeField] internal SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float value
        {
            get => m_Value;
            set
            {
                // The value is stored unclamped; Unity's Slider keeps it within minValue and
                // maxValue (0 to 1 by default), so setting 5 leaves 5 here but 1 in Unity.
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged?.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] internal Vector2 m_NormalizedPosition = Vector2.zero;

        /// <summary>
        /// The value is only stored; Unity's ScrollRect moves its content to match it.
        /// </summary>
        public Vector2 normalizedPosition { get => m_NormalizedPosition; set => m_NormalizedPosition = value; }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] internal float m_MatchWidthOrHeight;

        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
    }
}

namespace UnityEngine.Video
{
    /// <summary>A blank placeholder of a video: no picture, only its length in frames.</summary>
    public sealed class VideoClip : Object
    {
        [SerializeField] internal ulong m_FrameCount;

        public VideoClip(ulong frameCount) { m_FrameCount = frameCount; }

        public ulong frameCount => m_FrameCount;
    }

    /// <summary>
    /// Draws nothing: while playing, frame advances once a frame up to the clip's frame count, where
    /// it stops; Play after the end starts over.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        internal bool m_Playing;
        [SerializeField] internal long m_Frame;
        [SerializeField] internal VideoClip m_Clip;

        internal VideoPlayer() { }

        public VideoClip clip { get => m_Clip; set => m_Clip = value; }
        public bool isPlaying => m_Playing;
        public ulong frameCount => m_Clip == null ? 0 : m_Clip.frameCount;
        public long frame { get => m_Frame; set => m_Frame = value; }

        public void Play()
        {
            if (m_Frame >= (long)frameCount) m_Frame = 0;
            m_Playing = true;
        }

        public void Pause() => m_Playing = false;

        void Update()
        {
            if (m_Playing && ++m_Frame >= (long)frameCount) m_Playing = false;
        }
    }
}
