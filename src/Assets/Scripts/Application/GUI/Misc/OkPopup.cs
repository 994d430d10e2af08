/*
 * Base popup with one OK button. A click, or Space, Return or Escape through PopUpCheckInput,
 * calls OnOkClicked, which closes the popup and then runs acceptDelegate if one is set.
 */
using UnityEngine;

public class OkPopup : IPopUp
{
    public GUIButton okButton;
    public TextFieldMesh textfield;
    public TextMesh labelText;

    private bool activated;

    protected override void Awake()
    {
        base.Awake();
        activated = false;
    }

    void Update()
    {
    }

    protected override void Start()
    {
        okButton.SetButtonClickedDelegate(OnOkClicked);
    }

    public void Set(string label, string text)
    {
        labelText.text = label;
        textfield.Text = text;
    }

    // Update is called once per frame
    public override void PopUpCheckInput()
    {
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Escape))
        {
            if (!activated)
                OnOkClicked();
        }
    }

    public void OnOkClicked()
    {
        // activated is set once and never cleared, so a click and a key press in the same frame
        // close and accept only once.
        if (!activated)
        {
            activated = true;
            OnClosed(System.EventArgs.Empty);
            if (acceptDelegate != null)
            {
                acceptDelegate();
            }
        }
    }
}
