using UnityEngine;

public class ShieldUvAnimation : MonoBehaviour {
	
	public GameObject iShield;
	public float iSpeed;
	
	private Material mMaterial;
	private float mTime;
	
	// Use this for initialization
	void Start () {
		
		mMaterial =  iShield.renderer.material;
		mTime = 0;
		
	}
	// Update is called once per frame
	void Update () {
		mTime += Time.deltaTime * iSpeed ;
		// Repeat wraps the offset into [0, 1), so an mTime of 2.3 gives 0.3.
		mMaterial.SetFloat("_Offset", Mathf.Repeat(mTime, 1));
	}
}
