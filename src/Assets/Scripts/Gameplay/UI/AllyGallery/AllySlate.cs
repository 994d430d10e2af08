/*
 * Fills an ally slate with a description, a localized title split over two lines, and an avatar
 * material.
 */
using UnityEngine;

class AllySlate : MonoBehaviour 
{
	
	public TextFieldMesh descText;
	public TextMesh titleL1Text;
	public TextMesh titleL2Text;
	public GameObject pictureGraphic;
	
	public void SetDescription(string text)
	{
		descText.SetText(text);
	}
	
	public void SetTitle(string title)
	{
		string t = string.Empty;
		string t1 = string.Empty;
		int spliter = 0;
		t = StringTable.Instance.GetString(title);
		// Splits at the first space only: "Iron Fist Guard" gives "Iron" and "Fist Guard"; with no
		// space, the second line stays empty.
		spliter = t.IndexOf(' ');
		if(spliter >= 0)
		{
			t1 = t.Substring(spliter+1);
			t = t.Substring(0,spliter);
		}
		titleL1Text.text = t;
		titleL2Text.text = t1;
	}
	
	public void SetAvatarPicture(Material material)
	{
		material.shader = Shader.Find("Transparent/Masked Vertex Colored");
		pictureGraphic.renderer.material = material;
	}
}
