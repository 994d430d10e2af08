/*
 * Base for pop-up windows built from prefabs. Create instantiates one, keeps it across level loads
 * and hands it to LevelManager, which queues it. Visible switches the whole object tree on or off,
 * and the flags container answers how the window shows against each priority. Closing runs
 * OnClosed once, which raises Closed and then destroys the object.
 */
using System;
using UnityEngine;

public abstract class IPopUp : MonoBehaviour
{
    public delegate void PopupDelegate();

    public event EventHandler Closed;

    public PopupDelegate acceptDelegate;
    public PopupDelegate cancelDelegate;

    public SpriteBase blankScreen;

    public bool isHidingWhenTransition = true;
    public bool isFading = true;
    public bool isDying;

    protected PopUpFlagsContainer mFlagsContainer;

    public PopUpFlagsContainer FlagsContainer
    {
        get { return mFlagsContainer; }
        set { mFlagsContainer = value; }
    }

    public bool Visible
    {
        get { return mVisible; }
        set
        {
            mVisible = value;
            gameObject.SetActiveRecursively(value);
        }
    }

    public static T Create<T>() where T : IPopUp
    {
        // The prefab must sit in a Resources folder under exactly the name of the type T.
        GameObject go = Instantiate(Resources.Load(typeof(T).Name)) as GameObject;
        // a window outlives a level load: the transition hides it and shows it again
        DontDestroyOnLoad(go);
        T popup = go.GetComponent<T>();
        LevelManager.Instance.AddPopUp(popup);
        // queued behind the current window, it shows when its turn comes (LevelManager.SetPriority)
        if (LevelManager.Instance.HasPopUpQueued) popup.Visible = false;
        return popup;
    }

    protected virtual void Awake()
    {
        // Visible starts from the object's active state; an override that skips base.Awake leaves
        // the flags null unless they are set elsewhere.
        mVisible = gameObject.active;
        if (mFlagsContainer == null) mFlagsContainer = PopUpFlagsContainer.NormalWindowFlags;
    }

    protected virtual void Start()
    {
    }

    public virtual void PopUpCheckInput()
    {
    }

    public virtual void OnOpened(EventArgs ea)
    {
        isDying = false;
    }

    public virtual void OnClosed(EventArgs ea)
    {
        // isDying makes a second close do nothing until OnOpened clears it.
        if (isDying) return;
        isDying = true;
        OnRealClose(ea);
    }

    public virtual void OnRealClose(EventArgs ea)
    {
        Closing(ea);
        Destroy(gameObject);
    }

    protected void Closing(EventArgs ea)
    {
        if (Closed != null) Closed(this, ea);
    }

    public void SetOnClosed(EventHandler handler)
    {
        Closed += handler;
    }

    public virtual void DestroyScript()
    {
    }

    public WindowShowingType GetPriority(PriorityType priority)
    {
        return mFlagsContainer.GetShowingType(priority);
    }

    protected void SetGameobject(ref GameObject field, string name, params string[] path)
    {
        // Only fills an unset field, unlike SetComponent, which always overwrites and gives null
        // when the child is missing.
        if (field == null) field = FindChild(name, path);
    }

    protected void SetComponent<T>(out T field, string name, params string[] path) where T : Component
    {
        GameObject go = FindChild(name, path);
        field = go != null ? go.GetComponent<T>() : null;
    }

    private GameObject FindChild(string name, string[] path)
    {
        // Path segments are joined with '/': path {"A","B"} and name "C" find "A/B/C", while no
        // path finds the direct child by name.
        Transform child = transform.Find(path.Length > 0 ? string.Join("/", path) + "/" + name : name);
        return child != null ? child.gameObject : null;
    }

    private bool mVisible = true;
}
