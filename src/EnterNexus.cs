/*
 * Drives the entry sequence of a nexus scene. Start hides the nexus UI and any open popup window
 * and sets up the entry animation. The OnEnter coroutine then waits for the scene transition to
 * end, picks music by location, and either plays the first-visit animation with the title banner
 * or finishes at once. OnAnimationFinish shows the nexus unless a cutscene is running, and binds
 * the current nexus data to it. Visits are tracked in the player's Counter, keyed by nexus id.
 */
using UnityEngine;
using System.Collections;

public class EnterNexus : MonoBehaviour {
	
	private UnityNexus nexus;
	
	private bool isWindowVisible;

    private void Start()
    {
        // With no player the entry animation simply plays, and the OnEnter coroutine is never
        // started.
        if (LevelManager.Instance.Player == null)
        {
            animation.Play();
            return;
        }

		nexus = UnityNexus.Instance;
		nexus.Visible = false;

        // Nexus Title
        nexus.nexusTitleText.text = Manager<NexusData, NexusManager>.Instance.Current.Name;
        nexus.nexusTitleGo.SetActiveRecursively(false);

		
		if(LevelManager.Instance.HasPopUp)
		{
			LevelManager.Instance.CurrentWindow.Visible = false;
		}
		
		// A key in the player's Counter marks a nexus already visited, so its animation is just
		// stopped. On a first visit, Sample applies the animation's current state to the object
		// before stopping, so the object starts from that pose.
		if(LevelManager.Instance.Player != null && LevelManager.Instance.Player.Counter.HasKey (Manager<NexusData, NexusManager>.Instance.Current.Data.Id))
		{
			animation.Stop();
		}
		else
		{
			animation.Sample();
			animation.Stop();
		}

        StartCoroutine(OnEnter());
	}
   
    private IEnumerator OnEnter()
    {
        Debug.Log("EnterNexus::OnEnter");
        // Polls once per frame until the transition finishes, so music and the entry animation do
        // not start underneath it.
        while (!TransitionManager.Instance.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        nexus.HideNexusLocation(false);
        switch (Manager<NexusData, NexusManager>.Instance.Current.Data.Location)
        {
            case "Location02":
                SoundManager.Instance.PlayMusic(MusicTrack.SCARREDGATE, 2f);
                break;
            case "Location03":
                // Location03 keeps the current music while a cutscene substate is active.
                if(LevelManager.Instance.CurrentSubState.GetType() != typeof(LevelManager_SubState_CutScene))
                    SoundManager.Instance.PlayMusic(MusicTrack.WORLDMAP, 2f);
                break;
            case "Location04":
                SoundManager.Instance.PlayMusic(MusicTrack.DEEPWALKSIEGE, 2f);
                break;
            case "Location05":
                SoundManager.Instance.PlayMusic(MusicTrack.SCARREDGATE, 2f);
                break;
            case "Location06":
                SoundManager.Instance.PlayMusic(MusicTrack.VICTORY, 2f);
                break;
            default: SoundManager.Instance.PlayMusic(MusicTrack.DEEPWALKERCAMP, 2f);
                break;
        }

        // Adding the id here sends every later entry to the else branch. The title object is
        // destroyed after its clip length, so the banner shows only once.
        if (LevelManager.Instance.Player != null && !LevelManager.Instance.Player.Counter.HasKey(Manager<NexusData, NexusManager>.Instance.Current.Data.Id)
            && animation.GetClipCount() > 0)
        {
            LevelManager.Instance.Player.Counter.Add(Manager<NexusData, NexusManager>.Instance.Current.Data.Id);
            animation.Play();

            // Nexus Title
            nexus.nexusTitleGo.SetActiveRecursively(true);
            nexus.nexusTitleGo.animation.Play();
            GameObject.Destroy(nexus.nexusTitleGo, nexus.nexusTitleGo.animation.clip.length);
        }
        else
        {
            animation.Stop();
            OnAnimationFinish();
        }
    }
	
    private void OnAnimationFinish()
    {

		// During a cutscene the nexus UI stays hidden, but its data is still bound below.
		if(LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_CutScene))
		{
			nexus.Visible = false;
		}
		else
		{
			nexus.Visible = true;
		}
		
		if(LevelManager.Instance.Player == null)
			return;
		
        nexus.Nexus = Manager<NexusData,NexusManager>.Instance.Current;

	
		if(LevelManager.Instance.HasPopUp)
		{
			LevelManager.Instance.SetPriority();
		}
    }
	
	public void EndingHack()
	{
		// If no object carries the EndingStuff tag, hack is null and the next line throws.
		GameObject hack = GameObject.FindGameObjectWithTag("EndingStuff");
		EndingByPass bypass = hack.GetComponentInChildren<EndingByPass>();
		
		bypass.StartPart2();
		
	}
}
