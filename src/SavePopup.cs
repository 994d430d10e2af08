/*
 * Builds a saving-screen popup from Resources, parents it under this object and shows or hides it
 * on request.
 */
using UnityEngine;

public class SavePopup : MonoBehaviour
{
    private GameObject savePopup;

    void Awake()
    {
        savePopup = Instantiate(Resources.Load("UI/Loading/saving_screen")) as GameObject;
        // The popup starts hidden until ShowPopup is called.
        savePopup.SetActiveRecursively(false);
        savePopup.transform.parent = this.gameObject.transform;
    }

    public void ShowPopup()
    {
        savePopup.SetActiveRecursively(true);
    }

    public void HidePopup()
    {
        savePopup.SetActiveRecursively(false);
    }
}
