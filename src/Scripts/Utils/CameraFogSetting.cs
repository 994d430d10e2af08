using UnityEngine;


/// <summary>
/// RenderSettings.fog is global, so this switches it only while this camera renders.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraFogSetting : MonoBehaviour
{
	private bool previousFogState;

	[SerializeField]
	private bool enableFog = true;
	
	private void OnPreRender()
	{
		// Store the original fog state, to restore it later
		previousFogState = RenderSettings.fog;
		
		// Set the fog specific for this camera
		RenderSettings.fog = enableFog;			
	}

	private void OnPostRender()
	{
		// Restore the original fog state as to not mess up the rendering for other objects
		RenderSettings.fog = previousFogState;
	}	
}
