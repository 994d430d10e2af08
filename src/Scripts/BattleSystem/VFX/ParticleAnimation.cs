using UnityEngine;

public class ParticleAnimation : MonoBehaviour 
{
	/// <summary>
	/// Need to define clips with exactly following names all in LOWER CASE... FOR ALL...
	/// THIS 'PARTICLEANIMATION.CS' SHOULD BE ATTACHED TO A GAMEOBJECT WITH THE ANIMATION COMPONENT (COLLECTION OF ANIMATION "CLIPS")
	/// </summary>
	
	private const string IDLE = "idle";
	
	public void PlayAnimation(string anim)
	{
		gameObject.animation.Play(anim);
		gameObject.animation.PlayQueued(IDLE);
	}
}
