/*
 * Drives the settings window. Each time it is shown, GenerateContent reads the live quality level,
 * the screen resolution list, the fullscreen state and the GameManager audio and control flags
 * into the radio groups. Group click handlers keep the pending choice in selRez and selQuality and
 * raise change flags only when a choice differs from what is active, while music and sound choices
 * are heard at once. ApplyDelegate copies the selections into GameManager, applies the flagged
 * graphics changes and saves everything into the current profile. CancelDelegate puts audio back
 * to the stored flags and plays the leave animation. On macOS a resolution change goes through a
 * confirmation object, with MacSetRezAndQuit and MacSetRezCancel as the public entry points for
 * either outcome.
 */
using System.Collections;
using UnityEngine;

public class SettingsWindow : MonoBehaviour
{
    public GUIButton cancelButton;
    public GUIButton applyButton;
    public GUIRadioButtonGroup musicGroup;
    public GUIRadioButtonGroup soundGroup;
    public GUIRadioButtonGroup controlGroup;
    public GUIRadioButtonGroup windowGroup;
    public GUIRadioButtonGroup rezGroup;
    public GUIRadioButtonGroup qualityGroup;
    public GUIGraphic box0;
    public GUIGraphic box1;
    public GUIGraphic box2;
    public GUIGraphic box3;
    public TextMesh selQualityText;
    public TextMesh selRezText;
    public TextMesh language;

    /// <summary>
    /// Index into Screen.resolutions of the chosen resolution; it also indexes rezGroup's buttons,
    /// which GenerateContent fills one per resolution.
    /// </summary>
    private int selRez;
    private int selLang;
    /// <summary>
    /// Chosen quality as the integer value of QualityLevel, which also serves as the index of its
    /// radio button.
    /// </summary>
    private int selQuality;
    /// <summary>
    /// Pending-change flags: graphicChange means a different resolution, windowChange a different
    /// windowed or fullscreen state, and qualityChange a different quality level; Apply acts only
    /// on raised flags and then clears them all.
    /// </summary>
    private bool graphicChange;
    private bool windowChange;
    private bool qualityChange;
    /// <summary>
    /// inited becomes true in Start, and show is true while the window is open; together they let
    /// ShowWindow be called before or after Start without losing the content build or the enter
    /// animation.
    /// </summary>
    private bool inited;
    private bool show;
    
    void Awake()
    {
        graphicChange = false;
        qualityChange = false;
        cancelButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(CancelDelegate));
        applyButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(ApplyDelegate));
        musicGroup.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(MusicDelegate));
        soundGroup.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(SoundDelegate));
        windowGroup.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(WindowDelegate));
        qualityGroup.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(QualityDelegate));
        rezGroup.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(ResolutionDelegate));        
        inited = false;
        show = false;
    }

    /// <summary>
    /// If ShowWindow ran before Start, the content build and enter animation it skipped happen
    /// here.
    /// </summary>
    public void Start()
    {
        inited = true;
        if (show == true)
        {
            GenerateContent();
            this.gameObject.animation["settings_enter"].time = 0f;
            this.gameObject.animation.Play("settings_enter");
        }      
    }

    public void ShowWindow()
    {
        this.gameObject.SetActiveRecursively(true);
        language.gameObject.SetActiveRecursively(false);
        if (inited == true)
        {
            GenerateContent();
            // Rewinding to time zero makes the enter animation replay from its start when the
            // window is reopened.
            this.gameObject.animation["settings_enter"].time = 0f;
            this.gameObject.animation.Play("settings_enter");
        }
        show = true;
    }

    private void GenerateContent()
    {
        // Dropping the flags here, along with reloading every selection from the live settings,
        // means reopening the window discards any choices that were not applied.
        graphicChange = false;
        qualityChange = false;
        windowChange = false;
       //Graphic tab
        //Quality
        selQualityText.text = QualitySettings.currentLevel.ToString();
        // The integer value of the current QualityLevel doubles as the radio button index.
        selQuality = (int)QualitySettings.currentLevel;
        qualityGroup.ToggleSelection(selQuality);
        //Resolution    
        rezGroup.SetActiveRecursively(false);
        box0.gameObject.SetActiveRecursively(false);
        box1.gameObject.SetActiveRecursively(false);
        box2.gameObject.SetActiveRecursively(false);
        box3.gameObject.SetActiveRecursively(false);
        // One background box is shown to suit the resolution count: up to 6 uses box0, 7 to 12
        // box1, 13 to 16 box2 and 17 to 20 box3, so 10 resolutions show box1; more than 20 leaves
        // all four hidden.
        if (Screen.resolutions.Length <= 6)
        {
            box0.gameObject.SetActiveRecursively(true);
        }
        else if (Screen.resolutions.Length <= 12)
        {
            box1.gameObject.SetActiveRecursively(true);
        }
        else if (Screen.resolutions.Length <= 16)
        {
            box2.gameObject.SetActiveRecursively(true);
        }
        else if (Screen.resolutions.Length <= 20)
        {
            box3.gameObject.SetActiveRecursively(true);
        }
        // -1 marks no match yet; the loop picks the resolution equal to the current window size,
        // and because it never breaks, the last match wins.
        selRez = -1;        
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
			Debug.Log("Rez W = " + Screen.resolutions[i].width + " H = " + Screen.resolutions[i].height);
			Debug.Log("size W = " + Screen.width + " H = " + Screen.height);
            string res = GetRezString(i);
            if (Screen.resolutions[i].width == Screen.width && Screen.resolutions[i].height == Screen.height)
            {
                selRez = i;                
            }
            // Each resolution turns on the radio button with the same index after the whole group
            // was hidden above, so buttons past the resolution count stay hidden.
            rezGroup.mGUIRadioButtons[i].gameObject.SetActiveRecursively(true);
            rezGroup.mGUIRadioButtons[i].GetComponentInChildren<TextMesh>().text = res;
        }
        // Fallback when the window size is not in the list: use the size stored in the current
        // profile. For example, a 1366x768 window with the profile holding 1920x1080, listed at
        // index 4, selects index 4.
        if (selRez == -1)
        {
            if(GameManager.Instance.Profiles.Current != null)
            {
                PlayerOptions options = GameManager.Instance.Profiles.Current.Options;
                for (int i = 0; i < Screen.resolutions.Length; i++)
                {
                    if (Screen.resolutions[i].width == options.rezWidth && Screen.resolutions[i].height == options.rezHeight)
                    {
                        selRez = i;
                    }
                }
            }
        }
        // Last resort is the first listed resolution, so selRez is a valid index for the label
        // below whenever the list is not empty.
        if (selRez == -1)
        {
            selRez = 0;
        }

        selRezText.text = "" + Screen.resolutions[selRez].width + " X " + Screen.resolutions[selRez].height;
        rezGroup.ToggleSelection(selRez);
        //Windowed               
        int b = (Screen.fullScreen == false) ? 0 : 1;
        // Windowed maps to button 0 and fullscreen to button 1, the same mapping ApplyDelegate
        // reads back with GetCurrentSelection() > 0.
        windowGroup.ToggleSelection(b);
         
        //Audio tab
        //Music
        musicGroup.ToggleSelection((GameManager.Instance.isMusic == true)? 0: 1);
        //Sound
        soundGroup.ToggleSelection((GameManager.Instance.isSound == true)? 0: 1); 
        //Control
        controlGroup.ToggleSelection((GameManager.Instance.isClick == false) ? 0 : 1);        
    }

    /// <summary>
    /// Music and sound choices take effect as soon as they are clicked, so cancelling replays or
    /// stops the menu music and sets the sound cut from the GameManager flags, which only Apply
    /// changes. Graphics choices are not applied before Apply, so they need no undoing.
    /// </summary>
    private void CancelDelegate()
    {
        if (GameManager.Instance.isMusic == true)
        {
            SoundManager.Instance.PlayMusic(MusicTrack.MAINMENU, 0.0f);
        }
        else
        {
            SoundManager.Instance.StopCurrentMusic(1.0f);
        }
        if (GameManager.Instance.isSound == true)
        {
            SoundManager.Instance.CUTSOUNDS = false;
        }      
        else
        {
            SoundManager.Instance.CUTSOUNDS = true;
        }
        
        this.gameObject.animation.Play("settings_leave");
        // Turns the InterfaceLink buttons back on as the window leaves.
        InterfaceLink.instance.SetButtonsActive(true);        
        show = false;
    }

    private void ApplyDelegate()
    {            
        // Selections map to flags the same way GenerateContent set them: control button 1 or
        // higher means click mode, and music or sound button 0 means on.
        GameManager.Instance.isClick = controlGroup.GetCurrentSelection() > 0;        
        GameManager.Instance.isMusic = musicGroup.GetCurrentSelection() == 0;
        GameManager.Instance.isSound = soundGroup.GetCurrentSelection() == 0;

        //set quality
        if (qualityChange == true)
        {
            // selQuality holds the QualityLevel's integer value, so the cast restores the enum.
            QualitySettings.currentLevel = (QualityLevel)selQuality;
        }
        //set resolution
        //for Mac show confirmation to change rez
        if (graphicChange == true)
        {
            // A resolution change also carries the windowed choice, so windowChange needs no
            // separate handling on this path.
            bool full = windowGroup.GetCurrentSelection() > 0;
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                // On macOS the resolution is not set here; the confirmation object is shown in
                // mode 0 instead, and the choice stays in selRez for MacSetRezAndQuit.
                InterfaceLink.instance.MacRezConfirm.GetComponent<MacRezConfirm>().SetModeAndShow(0);
            }
            else
            {
                Screen.SetResolution(Screen.resolutions[selRez].width, Screen.resolutions[selRez].height, full);
            }
            
        }
        //else only set full/window
        else if (windowChange == true)
        {
            // Only the fullscreen state changes; the current resolution is kept.
            Screen.fullScreen = windowGroup.GetCurrentSelection() > 0;
        }
        //save changed values to the profile
        if (GameManager.Instance.Profiles.Current != null)
        {
            PlayerOptions options = GameManager.Instance.Profiles.Current.Options;
            // The profile gets every other setting on each Apply, but gets the resolution only
            // when a different one was picked, so an unchanged pick keeps the saved size.
            options.fullscreen = windowGroup.GetCurrentSelection() > 0;
            options.isClickAndClick = GameManager.Instance.isClick;
			Debug.Log("IS CLICK = " + GameManager.Instance.isClick);
            options.isMusic = GameManager.Instance.isMusic;
            options.isSound = GameManager.Instance.isSound;
            options.language = StringTable.Instance.GetCurrentLanguage();
            options.quality = (QualityLevel) selQuality;
			Debug.Log("Selected rez W = "+Screen.resolutions[selRez].width + " H = "+ Screen.resolutions[selRez].height);
			Debug.Log("Current W = "+Screen.currentResolution.width + " H = "+ Screen.currentResolution.height);
            if (graphicChange == true)
            {
                options.rezWidth = Screen.resolutions[selRez].width;
                options.rezHeight = Screen.resolutions[selRez].height;
            }						
			Debug.Log(" in options = "+GameManager.Instance.Profiles.Current.Options.rezWidth);
            GameManager.Instance.Save(false);
        }
        else
        {
            // Without a current profile nothing is written to a profile; only the saving popup is
            // shown.
            StartCoroutine(ShowSave());
        }
        //set flags
        qualityChange = false;
        // Clearing the flags stops a second Apply from reapplying the same changes.
        windowChange = false;
        graphicChange = false;        
    }
    
    /// <summary>
    /// Shows the saving popup on the UI camera for 1.5 seconds, then hides it.
    /// </summary>
    IEnumerator ShowSave()
    {  
        GameManager.Instance.UICamera.GetComponent<SavePopup>().ShowPopup();
        yield return new WaitForSeconds(1.5f);
        GameManager.Instance.UICamera.GetComponent<SavePopup>().HidePopup();
    }
    /// <summary>
    /// Applies the pending resolution with the chosen windowed state, then quits the application.
    /// </summary>
    public void MacSetRezAndQuit()
    {
        bool full = windowGroup.GetCurrentSelection() > 0;
        Screen.SetResolution(Screen.resolutions[selRez].width, Screen.resolutions[selRez].height, full);
        Application.Quit();
    }

    /// <summary>
    /// Rebuilding the content resets the selections and change flags to the live settings, which
    /// drops the unconfirmed resolution.
    /// </summary>
    public void MacSetRezCancel()
    {
        GenerateContent();
    }

    /// AUDIO
    public void MusicDelegate()
    {
        // A selection above 0 means music off; the change is heard at once and is undone by
        // CancelDelegate if it is not applied.
        if (musicGroup.GetCurrentSelection() > 0)
		{
			SoundManager.Instance.StopCurrentMusic(1.0f);			
		}
		else
		{
			SoundManager.Instance.PlayMusic(MusicTrack.MAINMENU, 0.0f);					
		}
    }

    public void SoundDelegate()
    {
        // A selection above 0 cuts sounds at once; CancelDelegate puts back the stored setting if
        // it is not applied.
        if (soundGroup.GetCurrentSelection() > 0)
        {
            SoundManager.Instance.CUTSOUNDS = true;
        }
        else
        {
            SoundManager.Instance.CUTSOUNDS = false;
        }
    }

    /// GRAPHICS
    public void WindowDelegate()
    {
        // Flags a change only when the selection differs from the live mode. For example, when
        // windowed (fullScreen false), picking button 1 sets the flag, and going back to button 0
        // clears it.
        if ((Screen.fullScreen == false && windowGroup.GetCurrentSelection() > 0)
            || (Screen.fullScreen == true && windowGroup.GetCurrentSelection() == 0))
        {
            windowChange = true;
        }
        else
        {
            windowChange = false;
        }
    }

    public void ResolutionDelegate()
    {
        selRez = rezGroup.GetCurrentSelection();
        // The flag is cleared again below if the pick matches the current window size, so Apply
        // does not call SetResolution for it.
        graphicChange = true;
        selRezText.text = GetRezString(selRez);
        if (Screen.width == Screen.resolutions[selRez].width && Screen.height == Screen.resolutions[selRez].height)
        {            
            graphicChange = false;
        }
    }

    public void QualityDelegate()
    {
        // As with resolution, picking the already active level clears the flag again.
        selQuality = qualityGroup.GetCurrentSelection();
        qualityChange = true;
        selQualityText.text = ((QualityLevel)(selQuality)).ToString();
        if ((int)QualitySettings.currentLevel == selQuality)
        {            
            qualityChange = false;
        }
    }
    /// MISC
    private string GetRezString(int index)
    {
        return "" + Screen.resolutions[index].width + " X " + Screen.resolutions[index].height;
    }
    
    /// <summary>
    /// Places the window at the world origin.
    /// </summary>
    public void EnterAnimFinished()
    {
        this.gameObject.transform.position = new Vector3(0, 0, 0);
    }

    void OnGUI()
    {
        // Escape acts as the cancel button while the window is shown.
        if (show && Input.GetKeyUp(KeyCode.Escape))
        {
            CancelDelegate();
        }
    }
}
