/*
 * Counts timeofDeath seconds down from Awake by subtracting each frame's deltaTime, then destroys
 * its GameObject once the remaining time reaches zero.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour {
	public float timeofDeath = 10;
	private float timeStamp;
	private bool isDestroyed;
	
	void Awake(){
		timeStamp = timeofDeath;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!isDestroyed)
			if( (timeStamp -= Time.deltaTime) <= 0)
			{
				isDestroyed = true;				
				Destroy(this.gameObject);
			}
	}
}
