/*
 * On Awake, looks up the string table entry for ID and writes it into the text component chosen by
 * type. The lookup happens only once, so the text is fixed when the object wakes.
 */
using UnityEngine;

public class LocalizedText : MonoBehaviour
{
    public enum LocaleTextType
    {
        Guitext,
        TextMesh,
        TextFieldMesh
    }

    /// <summary>
    /// Guitext is the default, so objects that do not set type need a GUIText component.
    /// </summary>
    public LocaleTextType type = LocaleTextType.Guitext;
    public string ID;

    private void Awake()
    {
        // The matching component must be on this same object. If it is missing, GetComponent
        // returns null and the assignment throws.
        switch (type)
        {
            case LocaleTextType.Guitext:
                {
                    GetComponent<GUIText>().text = StringTable.Instance.GetString(ID);
                } break;
            case LocaleTextType.TextMesh:
                {
                    GetComponent<TextMesh>().text = StringTable.Instance.GetString(ID);
                } break;
            case LocaleTextType.TextFieldMesh:
                {
                    GetComponent<TextFieldMesh>().text = StringTable.Instance.GetString(ID);
                } break;
            default: break;
        }
    }
}
