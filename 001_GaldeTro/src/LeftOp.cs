/*
 * Moves the map view and animates the walking sprite from an on-screen pad or the WASD keys. While
 * the pad is pressed, Update compares the pointer position, kept current by OnPointerDown and
 * OnDrag, with the pad's local position and calls one Go method per frame along the dominant axis;
 * otherwise the first held key wins. Each Go method asks SingleReference whether the step is
 * blocked, then shifts Back opposite to the walking direction, so the character appears to move,
 * and every 0.2 seconds advances a three-frame walk cycle from GoSprite. The timer, the frame
 * index and the alternation flag are shared by all four directions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LeftOp : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    private Vector3 pos;
    private Vector2 mousePos;
    private const float speed = 300;
    private bool isPoint;

    /// <summary>
    /// Index into GoSprite of the frame last shown; starting at 1 matches the middle frame of the
    /// GoDown group (0 to 2).
    /// </summary>
    public int last = 1;
    /// <summary>
    /// Picks which outer frame follows the middle frame; it flips every time the middle frame is
    /// left.
    /// </summary>
    private bool sameStep;
    /// <summary>
    /// Seconds until the next frame change; since it is shared, turning mid-countdown keeps the
    /// remaining time.
    /// </summary>
    private float changeStep;
    private const float changeLimit = 0.2f;
    private void Update()
    {
        if (isPoint)
        {
            // The larger absolute offset decides the axis, so a tie goes vertical; x = 50, y = -80
            // gives GoDown.
            float x = mousePos.x - transform.localPosition.x, y = mousePos.y - transform.localPosition.y;
            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                if (x > 0)
                {
                    GoRight();
                }
                else
                {
                    GoLeft();
                }
            }
            else
            {
                if (y > 0)
                {
                    GoUp();
                }
                else
                {
                    GoDown();
                }
            }
        }
        else
        {
            // The else-if order gives W priority over S, S over D and D over A, so no diagonal
            // moves happen.
            if (Input.GetKey(KeyCode.W))
            {
                GoUp();
            }
            else if (Input.GetKey(KeyCode.S))
            {
                GoDown();
            }
            else if (Input.GetKey(KeyCode.D))
            {
                GoRight();
            }
            else if (Input.GetKey(KeyCode.A))
            {
                GoLeft();
            }
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        // Converts the screen point into the Canvas rect's local space before Update compares it
        // with the pad.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(SingleManager.Instance.SingleReference.Canvas.transform as RectTransform,
            eventData.position, eventData.pressEventCamera, out mousePos);
        isPoint = true;
    }

    /// <summary>
    /// Keeps the target point under the finger so the direction follows a drag without lifting.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(SingleManager.Instance.SingleReference.Canvas.transform as RectTransform,
            eventData.position, eventData.pressEventCamera, out mousePos);
    }

    public void GoLeft()
    {
        var single = SingleManager.Instance.SingleReference;
        // A blocked step returns before moving or animating, so the sprite stays on its current
        // frame.
        if (single.NotGoYHas(-single.Back.localPosition.y, -single.Back.localPosition.x, true)) return;
        pos = single.Back.transform.position;
        // Scaling by deltaTime keeps the speed independent of frame rate: at 60 fps, 300 / 60 = 5
        // units per frame.
        single.Back.transform.position = new Vector3(speed * Time.deltaTime + pos.x, pos.y, pos.z);
        if (changeStep > 0f)
        {
            changeStep -= Time.deltaTime;
        }
        else
        {
            changeStep = changeLimit;
            // From any other frame the first tick shows middle frame 13; then with sameStep false
            // the cycle runs 13, 12, 13, 14, 13, 12, and so on.
            if (last == 13)
            {
                if (sameStep)
                {
                    single.Actor.sprite = single.GoSprite[14];
                    last = 14;
                }
                else
                {
                    single.Actor.sprite = single.GoSprite[12];
                    last = 12;
                }
                sameStep = !sameStep;
            }
            else
            {
                single.Actor.sprite = single.GoSprite[13];
                last = 13;
            }
        }
    }

    /// <summary>
    /// Same scheme as GoLeft with frames 36 to 38 and Back moving down.
    /// </summary>
    public void GoUp()
    {
        var single = SingleManager.Instance.SingleReference;
        if (single.NotGoXHas(-single.Back.localPosition.x, -single.Back.localPosition.y, true)) return;
        pos = single.Back.transform.position;
        single.Back.transform.position = new Vector3(pos.x, pos.y - speed * Time.deltaTime, pos.z);
        if (changeStep > 0f)
        {
            changeStep -= Time.deltaTime;
        }
        else
        {
            changeStep = changeLimit;
            if (last == 37)
            {
                if (sameStep)
                {
                    single.Actor.sprite = single.GoSprite[38];
                    last = 38;
                }
                else
                {
                    single.Actor.sprite = single.GoSprite[36];
                    last = 36;
                }
                sameStep = !sameStep;
            }
            else
            {
                single.Actor.sprite = single.GoSprite[37];
                last = 37;
            }
        }
    }

    /// <summary>
    /// Same scheme with frames 0 to 2 and Back moving up.
    /// </summary>
    public void GoDown()
    {
        var single = SingleManager.Instance.SingleReference;
        if (single.NotGoXHas(-single.Back.localPosition.x, -single.Back.localPosition.y, false)) return;
        pos = single.Back.transform.position;
        single.Back.transform.position = new Vector3(pos.x, pos.y + speed * Time.deltaTime, pos.z);
        if (changeStep > 0f)
        {
            changeStep -= Time.deltaTime;
        }
        else
        {
            changeStep = changeLimit;
            if (last == 1)
            {
                if (sameStep)
                {
                    single.Actor.sprite = single.GoSprite[2];
                    last = 2;
                }
                else
                {
                    single.Actor.sprite = single.GoSprite[0];
                    last = 0;
                }
                sameStep = !sameStep;
            }
            else
            {
                single.Actor.sprite = single.GoSprite[1];
                last = 1;
            }
        }
    }

    /// <summary>
    /// Same scheme with frames 24 to 26 and Back moving left.
    /// </summary>
    public void GoRight()
    {
        var single = SingleManager.Instance.SingleReference;
        if (single.NotGoYHas(-single.Back.localPosition.y, -single.Back.localPosition.x, false)) return;
        pos = single.Back.transform.position;
        single.Back.transform.position = new Vector3(pos.x - speed * Time.deltaTime, pos.y, pos.z);

        if (changeStep > 0f)
        {
            changeStep -= Time.deltaTime;
        }
        else
        {
            changeStep = changeLimit;
            if (last == 25)
            {
                if (sameStep)
                {
                    single.Actor.sprite = single.GoSprite[26];
                    last = 26;
                }
                else
                {
                    single.Actor.sprite = single.GoSprite[24];
                    last = 24;
                }
                sameStep = !sameStep;
            }
            else
            {
                single.Actor.sprite = single.GoSprite[25];
                last = 25;
            }
        }
    }

    /// <summary>
    /// Ends pad control, so Update falls back to the keyboard on the next frame.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        isPoint = false;
    }
}
