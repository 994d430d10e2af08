/*
 * Shows the pre-battle transition popup. Awake binds the shield, the portrait and two buttons from
 * named children. The first Start plays the master animation and loads the "Battle" scene
 * additively, unless an object tagged "Battle" exists or the battle id is one particular value; it
 * then picks boss or normal battle music by id. SetBattle must be called to make the battle
 * current and set the portrait material. The fight button or the Enter key starts the battle once.
 * A coroutine lays out random cards in a circle, one per delay, and stops once the background
 * fade-out animation plays.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class NewBattlePopup : IPopUp
{
    public string battleId;
    public GameObject shield;
    public GUIGraphic portrait;
    public UnityButton fightButton, inventoryButton;

    public GameObject cardContainer;
    public Shader unlitShader;
    /// <summary>
    /// Holds the wrapper objects returned by CreateCard, in the order they were dealt.
    /// </summary>
    private List<GameObject> mCards;

    /// <summary>
    /// Sets both the number of cards and the angle between them: with 15 cards each is 360/15 = 24
    /// degrees from the next.
    /// </summary>
    public int nbCard = 15;
    public float delay = 1.0f;

    private bool isBattle;
    private bool enteringBattle;
    /// <summary>
    /// Keeps the setup in Start from running again if Start is called more than once.
    /// </summary>
    private bool isFirstTime = true;

    protected override void Awake()
    {
        base.Awake();
        mCards = new List<GameObject>();
        SetGameobject(ref shield, "battleTransition_shield");
        SetComponent(out portrait, "Portrait", "battleTransition_GUIGroup", "battleTransition_avatar");
        SetComponent(out fightButton, "battleTransition_buttonRight", "battleTransition_GUIGroup", "battleTransitionButton");
        SetComponent(out inventoryButton, "battleTransition_buttonLeft", "battleTransition_GUIGroup", "battleTransitionButton");
        isFading = false;
        fightButton.buttonClicked = OnBattleClicked;
        inventoryButton.buttonClicked = OnInventoryClicked;

        enteringBattle = false;
        isHidingWhenTransition = false;
    }

    // Use this for initialization
    protected override void Start()
    {
        Debug.Log("first time??");
        if (isFirstTime)
        {
            Debug.Log("first time!!!!");
            isFirstTime = false;
            if (Application.isPlaying)
            {
                animation.Play("battleTransitionFull_masterAnimation");
            }

            // Loading the scene while a "Battle"-tagged object already exists would add a second
            // copy of it.
            if (!GameObject.FindGameObjectWithTag("Battle"))
            {
                if (battleId != "47131c2a5a6adb4a23b5cdca9a2678bc")
                {
                    Application.LoadLevelAdditive("Battle");
                }
            }
            Debug.Log("battleID " + battleId);
            if (battleId == "5ef8aa715af224e212692d90fe30afa7")
            {
                SoundManager.Instance.PlayMusic(MusicTrack.BOSS, 2f);
            }
            else
            {
                SoundManager.Instance.PlayMusic(MusicTrack.BATTLE, 2f);
            }
            // Inventory access stays open until OnBattleClicked sets this flag.
            enteringBattle = false;
        }
    }

    public void SetBattle(string id)
    {
        battleId = id;
        // Sets the current battle before the portrait lookup, which uses the battle's data for the
        // avatar id.
        BattleManager.Instance.Current = BattleManager.Instance.Get(battleId);
        portrait.renderer.material = AvatarManager.Instance.Get(BattleManager.Instance.GetData(battleId).AvatarId).PreBattlePortrait;
    }

    public override void PopUpCheckInput()
    {
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            OnBattleClicked();
        }
    }

    public void OnAvoidClicked()
    {
        Destroy(gameObject);
        SoundManager.Instance.PlayMusic(MusicTrack.WORLDMAP, 2f);
    }

    public void OnInventoryClicked()
    {
        // Once a battle has been entered, the inventory button does nothing.
        if (!enteringBattle)
        {
            LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory));
            SoundManager.Instance.DestroyAllLoopSounds();
        }
    }

    public void OnBattleClicked()
    {
        // Guards against repeated clicks or Enter presses; after the first call this method does
        // nothing.
        if (!isBattle)
        {
            enteringBattle = true;
            isBattle = true;
            SoundManager.Instance.DestroyAllLoopSounds();
            if (battleId == "47131c2a5a6adb4a23b5cdca9a2678bc")
            {
                // Runs only while the counter key is absent: it adds the key, creates a battle
                // log, increments NbTry and switches to the cutscene substate. Once the key
                // exists, this id does nothing further here.
                if (!LevelManager.Instance.Player.Counter.HasKey("CUTSCENE47131c2a5a6adb4a23b5cdca9a2678bc"))
                {
                    LevelManager.Instance.Player.Counter.Add("CUTSCENE47131c2a5a6adb4a23b5cdca9a2678bc");
                    LevelManager.Instance.Player.BattleLogs.Add(battleId, new BattleLog(BattleManager.Instance.Get(battleId).Data));
                    ++LevelManager.Instance.Player.BattleLogs.Get(battleId).NbTry;

                    LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_CutScene), GameManager.Instance.InterventionMovie);
                }
            }
            else
            {
                BattleManager.Instance.GoToScene(battleId);
            }
        }
    }

    public override void OnRealClose(EventArgs ea)
    {
        // The base close runs before the accept delegate, which is optional.
        base.OnRealClose(ea);
        if (acceptDelegate != null)
        {
            acceptDelegate();
        }
    }

    IEnumerator _DistributeCards()
    {
        float zoffset = -0.2f;
        cardContainer = new GameObject();
        cardContainer.transform.parent = gameObject.transform;
        cardContainer.transform.position = shield.transform.position;
        cardContainer.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cardContainer.transform.rotation = Quaternion.Euler(90, 0, 0);

        // Cards are dealt from i = nbCard-1 down to 0. Card i gets z = -0.2 + 0.01·i and angle
        // 360/nbCard·i, so with 15 cards the first is at z = -0.06 and 336 degrees.
        for (int i = nbCard - 1; i >= 0; --i)
        {
            // Checked before each card, so no card is dealt after the background starts fading
            // out.
            if (animation.IsPlaying("battleTransitionFull_fadeOut_backGround"))
            {
                break;
            }

            mCards.Add(CreateCard(cardContainer, 1.7333332f, zoffset + 0.01f * i, 360.0f / nbCard * i));
            yield return new WaitForSeconds(delay);
        }
    }

    void DistributeCards()
    {
        StartCoroutine(_DistributeCards());
    }

    GameObject CreateCard(GameObject parent, float yOffset, float zoffset, float rotation)
    {
        GameObject go = new GameObject();
        go.transform.parent = parent.transform;

        Card c = new CardValue(UnityEngine.Random.Range(0, 13), UnityEngine.Random.Range(0, 4));
        // Puts the card's renderer object on layer 31.
        c.gameObject.GetComponentInChildren<Renderer>().gameObject.layer = 31;
        c.renderer.materials[0].shader = unlitShader;
        c.renderer.materials[0].color = Color.white;
        c.transform.parent = go.transform;

        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.Euler(-90, rotation, 0);
        // The negative x scale mirrors the wrapper, so the card appears flipped.
        go.transform.localScale = new Vector3(-1, 1, 1);
        c.transform.localPosition = new Vector3(0, yOffset, zoffset);
        c.transform.localScale = new Vector3(1f, 1f, 1f);

        // Removes the Card component, its rigidbody and its collider, leaving only the rendered
        // card under the wrapper object.
        Destroy(c);
        Destroy(c.rigidbody);
        Destroy(c.renderer.collider);
        return go;
    }
}
