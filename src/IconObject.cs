/*
 * Drives a two-part icon, a content quad and an arrow quad, by changing their material colour,
 * texture and scale. SetContent and SetArrow fill the parts and raise their alpha, Hide drops
 * alpha to zero, and ChangeIconState toggles the objects' active flags instead. Blink must be
 * called every frame so that it builds up time and flips both parts' alpha together. EndBlink
 * makes both parts visible again and resets that timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class IconObject : MonoBehaviour
{
    /// <summary>
    /// Seconds between alpha flips in Blink. At 60 frames per second, the parts flip about every 45
    /// calls.
    /// </summary>
    private const float DELAYBLINK = 0.75f;

    public GameObject IconContent;
    public GameObject IconArrow;
    [HideInInspector]
    public GameObject SelectionCircle;
    private bool isDispelled;
	
	private List<GameObject> mObjectlist = new List<GameObject>();
	
	/// <summary>
	/// Time Blink has built up since the last flip. EndBlink clears it, so the next flip comes a
	/// full interval later.
	/// </summary>
	float cumulatedTime;
	
	
    // Use this for initialization
    void Start()
    {
		mObjectlist.Add(IconArrow);
		mObjectlist.Add(IconContent);
        // Finds the circle by its hierarchy path under this object's name. It starts hidden when
        // found.
        SelectionCircle = GameObject.Find(gameObject.name + "/VFX_userfeedbackCircle");
		if (SelectionCircle != null)
		{
			SelectionCircle.SetActiveRecursively(false);
		}
    }


    /// <summary>
    /// Scales the content to three quarters and raises its alpha before applying the texture. A
    /// null texture leaves the old texture on the material and hides the content by setting its
    /// alpha to zero.
    /// </summary>
    public void SetContent(Texture texture)
    {
        if (IconContent != null)
        {
            IconContent.transform.localScale = new Vector3(0.75f, 0.75f, 1);
            Color tColor = IconContent.gameObject.renderer.material.color;
            IconContent.gameObject.renderer.material.color = new Color(tColor.r, tColor.g, tColor.b, 255);
            if (texture != null)
            {
                IconContent.gameObject.renderer.material.mainTexture = texture;
            }
            else
            {
                Color tColor2 = IconContent.gameObject.renderer.material.color;
                IconContent.gameObject.renderer.material.color = new Color(tColor2.r, tColor2.g, tColor2.b, 0);
            }
        }
    }


    /// <summary>
    /// Resets alpha and scale first so that an earlier NONE or Hide does not persist. NONE hides
    /// the arrow by scaling it to zero, and any other value keeps the current texture. IconArrow
    /// must be assigned.
    /// </summary>
    public void SetArrow(ArrowType at)
    {
        Color tColor = IconArrow.gameObject.renderer.material.color;
        IconArrow.gameObject.renderer.material.color = new Color(tColor.r, tColor.g, tColor.b, 255);
        IconArrow.transform.localScale = new Vector3(1, 1, 1);
        switch (at)
        {
            case ArrowType.NONE:
                IconArrow.transform.localScale = new Vector3(0, 0, 0);
                break;
            case ArrowType.UPARROW:
                IconArrow.gameObject.renderer.material.mainTexture = Resources.Load("ArrowBlue") as Texture;
                break;
            case ArrowType.DOWNARROW:
                IconArrow.gameObject.renderer.material.mainTexture = Resources.Load("ArrowRed") as Texture;
                break;
        }
    }

    /// <summary>
    /// Skips unassigned parts. Hide, by contrast, keeps the parts active and only makes them
    /// transparent.
    /// </summary>
    public void ChangeIconState(bool active)
    {
        if (IconArrow != null)
        {
            IconArrow.gameObject.active = active;
        }
        if (IconContent != null)
        {
            IconContent.gameObject.active = active;
        }
    }

    /// <summary>
    /// Changes only alpha, so texture and scale are kept, and SetContent or SetArrow make the parts
    /// visible again.
    /// </summary>
    public void Hide(IconObjectParts ico)
    {
        switch (ico)
        {
            case IconObjectParts.EVERYTHING:
            {
                Color tColor = IconArrow.gameObject.renderer.material.color;
                IconArrow.gameObject.renderer.material.color = new Color(tColor.r, tColor.g, tColor.b, 0);
                Color tColor2 = IconContent.gameObject.renderer.material.color;
                IconContent.gameObject.renderer.material.color = new Color(tColor2.r, tColor2.g, tColor2.b, 0);
            }
                break;
            case IconObjectParts.ARROW:
            {
                Color tColor3 = IconArrow.gameObject.renderer.material.color;
                IconArrow.gameObject.renderer.material.color = new Color(tColor3.r, tColor3.g, tColor3.b, 0);
            }
                break;
            case IconObjectParts.CONTENTICON:
            {
                Color tColor4 = IconContent.gameObject.renderer.material.color;
                IconContent.gameObject.renderer.material.color = new Color(tColor4.r, tColor4.g, tColor4.b, 0);
            }
                break;
        }
    }

    /// <summary>
    /// Once DELAYBLINK is reached, the content's alpha decides both parts: a content alpha of 0
    /// makes both visible, and any other value makes both transparent. The two parts therefore flip
    /// together even if the arrow started in the other state.
    /// </summary>
    public void Blink()
    {
        if (!isDispelled)
        {
		
			cumulatedTime +=Time.deltaTime;
			
            if (cumulatedTime >= DELAYBLINK)
            {
                Color tColor = IconContent.gameObject.renderer.material.color;
                bool isShowing = tColor.a == 0;
                IconContent.gameObject.renderer.material.color = new Color(tColor.r, tColor.g, tColor.b, isShowing ? 255 : 0);

                Color tColor2 = IconArrow.gameObject.renderer.material.color;
                IconArrow.gameObject.renderer.material.color = new Color(tColor2.r, tColor2.g, tColor2.b, isShowing ? 255 : 0);
				
				cumulatedTime = 0;
            }
        }
    }

    public void EndBlink()
    {
		cumulatedTime = 0;
        Color tColor = IconContent.gameObject.renderer.material.color;
        IconContent.gameObject.renderer.material.color = new Color(tColor.r, tColor.g, tColor.b, 1);

        Color tColor2 = IconArrow.gameObject.renderer.material.color;
        IconArrow.gameObject.renderer.material.color = new Color(tColor2.r, tColor2.g, tColor2.b, 1);
    }

    public System.Collections.IEnumerator BlinkRed()
    {
        yield return null;
    }
}
