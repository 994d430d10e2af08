using UnityEngine;

/// <summary>
/// A text that rises and fades out over a world position, then destroys itself (from the BattleValue prefab).
/// </summary>
public class ScrollingText : MonoBehaviour
{
	public float mSpeed = 1f;
	public float mLife = 1.5f;

	float mTime;
	TextMesh mText;
	Color mColor;

	public static ScrollingText Create(Vector3 position, Color color, string text)
	{
		GameObject go = Instantiate(BattleValue.Instance.ScrollingText.gameObject, position, Quaternion.identity) as GameObject;
		go.active = true;
		ScrollingText scrolling = go.GetComponent<ScrollingText>();
		scrolling.mText = go.GetComponentInChildren<TextMesh>();
		scrolling.mText.text = text;
		scrolling.mColor = color;
		scrolling.mText.renderer.material.color = color;
		return scrolling;
	}

	void Update()
	{
		mTime += Time.deltaTime;
		transform.position += Vector3.up * mSpeed * Time.deltaTime;
		if (mText != null)
		{
			mColor.a = Mathf.Clamp01(1f - mTime / mLife);
			mText.renderer.material.color = mColor;
		}
		if (mTime >= mLife)
			Destroy(gameObject);
	}
}
