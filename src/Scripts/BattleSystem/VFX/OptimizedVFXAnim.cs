using UnityEngine;

public class OptimizedVFXAnim : MonoBehaviour 
{
	// Clips need exactly the following names, all in lower case:
	//   IDLE = "idle";
	
	private const string IDLE = "idle";		// always goes to the end of animation...

	private AnimationEvent mAnimEvent;
	
	public void PlayAnimation(string anim)
	{
		AnimationClip ac = animation.GetClip(IDLE);
		mAnimEvent = new AnimationEvent();
		mAnimEvent.functionName = "OnVFXAnimationEnd";
		mAnimEvent.time = ac.length; 
		mAnimEvent.messageOptions = SendMessageOptions.RequireReceiver; 
		ac.AddEvent(mAnimEvent);

		gameObject.animation.Play(anim);
		gameObject.animation.PlayQueued(IDLE);
		
		
	}
	
	public void OnVFXAnimationEnd()
	{
		gameObject.SetActiveRecursively(false);
	}
		
	
}
