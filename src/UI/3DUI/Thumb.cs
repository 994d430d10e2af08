/*
 * Turns a GUIButton into a slider thumb that is dragged along one local axis between a min and a
 * max. A left-button press records the thumb's screen depth and its offset from the cursor. Each
 * drag event then moves the thumb with the cursor along the free axis and clamps it in local
 * space, and releasing the button ends the drag. GetPercent and SetPercent map the position to and
 * from a 0–1 fraction, and listeners hear about moves through thumbMoved.
 */
using UnityEngine;

public class Thumb : GUIButton
{
    public Vector2 verticalRange = Vector2.up;
    public Vector2 horizontalRange = Vector2.up;
    public bool verticalFree = false;
    public bool horizontalFree = false;

    private bool beingDragged = false;
    public SpriteBase.SpriteMouseDelegate thumbMoved = null;

    /// <summary>
    /// Screen point of the thumb when the drag began; its z keeps the camera depth that every later
    /// screen-to-world conversion uses.
    /// </summary>
    Vector3 mScreenSpace;
    Vector3 mOffset;
    Vector3 mCurrentScreenSpace;
    Vector3 mLastPosition;

    protected override void Awake()
    {
        base.Awake();
        if (verticalFree)
        {
            SetVerticalRange(verticalRange.x, verticalRange.y);
        }
        if (horizontalFree)
        {
            SetHorizontalRange(horizontalRange.x, horizontalRange.y);
        }
    }

    protected void OnBeginDrag()
    {
        mScreenSpace = renderCamera.WorldToScreenPoint(transform.position);

        mCurrentScreenSpace = mScreenSpace;
        mCurrentScreenSpace.z = mScreenSpace.z;

        mLastPosition = transform.position;

        // World offset between the thumb and the cursor projected at the thumb's depth, so the
        // thumb keeps its grab point instead of snapping its centre under the cursor.
        mOffset = transform.position - renderCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mScreenSpace.z));
    }

    protected override void OnMouseDrag()
    {
        base.OnMouseDrag();

        if (beingDragged)
        {
            // Only one screen axis follows the cursor; a thumb with neither axis free follows x,
            // and the other coordinate keeps its drag-start value.
            if (verticalFree)
            {
                mCurrentScreenSpace.y = Input.mousePosition.y;
            }
            else
            {
                mCurrentScreenSpace.x = Input.mousePosition.x;
            }
            transform.position = renderCamera.ScreenToWorldPoint(mCurrentScreenSpace) + mOffset;

            Vector3 relativePosition = transform.localPosition;

            // Clamping happens in local space after the world move, and the locked axis is pinned
            // to 0; when neither axis is free no clamp is applied.
            if (verticalFree)
            {
                relativePosition.x = 0;
                relativePosition.y = Mathf.Clamp(relativePosition.y, verticalRange.x, verticalRange.y);

            }
            else if (horizontalFree)
            {
                relativePosition.x = Mathf.Clamp(relativePosition.x, horizontalRange.x, horizontalRange.y);
                relativePosition.y = 0;
            }

            transform.localPosition = relativePosition;
        }

        // Fires on every drag event received, whether or not a left-button drag is in progress.
        if (thumbMoved != null)
        {
            thumbMoved();
        }
    }

    public void SetVerticalRange(float min, float max)
    {
        // Bounds may come in either order: (5, 2) is stored as min 2, max 5, and a current local y
        // of 7 is pulled back to 5.
        if(min > max)
        {
            float tmp = max;
            max = min;
            min = tmp;
        }
        verticalRange.y = max;
        verticalRange.x = min;
        float curPos = transform.localPosition.y;
        if (curPos < min)
        {
            Vector3 v = transform.localPosition;
            v.y = min;
            transform.localPosition = v;
        }
        else if (curPos > max)
        {
            Vector3 v = transform.localPosition;
            v.y = max;
            transform.localPosition = v;
        }
    }

    public void SetHorizontalRange(float min, float max)
    {
        if (min > max)
        {
            float tmp = max;
            max = min;
            min = tmp;
        }
        horizontalRange.y = max;
        horizontalRange.x = min;
        float curPos = transform.localPosition.x;
        if (curPos < min)
        {
            Vector3 v = transform.localPosition;
            v.x = min;
            transform.localPosition = v;
        }
        else if (curPos > max)
        {
            Vector3 v = transform.localPosition;
            v.x = max;
            transform.localPosition = v;

        }
    }

    protected override void OnMouseDown()
    {
        // Only the left button starts a drag; other buttons still reach the base handler.
        if(Input.GetMouseButtonDown(0))
        {
            beingDragged = true;
            OnBeginDrag();
        }
        base.OnMouseDown();
    }

    protected override void OnMouseUp()
    {
        if(Input.GetMouseButtonUp(0))
        {
            beingDragged = false;
        }
        base.OnMouseUp();
    }

    public float GetPercent()
    {
        // Vertical percent is inverted so the range minimum reads 1: with range (0, 1) and local y
        // 0.25 this returns 0.75, while horizontal range (0, 2) and x 0.5 gives 0.25.
        if (verticalFree)
        {
            return 1-(transform.localPosition.y - verticalRange.x) / (verticalRange.y - verticalRange.x);
        }
        else
        {
            return (transform.localPosition.x - horizontalRange.x) / (horizontalRange.y - horizontalRange.x);
        }
    }

    public void SetPercent(float percent)
    {
        // Inverse of GetPercent with no clamping, so values outside 0–1 put the thumb beyond its
        // range; percent 0.75 on range (0, 1) sets y to 0.25.
        if (verticalFree)
        {
            Vector3 v = transform.localPosition;
            v.y = verticalRange.x + (verticalRange.y - verticalRange.x) * (1-percent);
            transform.localPosition = v;
        }
        else
        {
            Vector3 v = transform.localPosition;
            v.x = horizontalRange.x + (horizontalRange.y - horizontalRange.x) * percent;
            transform.localPosition = v;
        }
        if (thumbMoved != null)
        {
            thumbMoved();
        }
    }
}
