/*
 * Caches its child camera and deactivates itself in Awake, so Start runs only on a later
 * activation, when it passes that camera to BattleValue.SetMinMaxCard.
 */
using UnityEngine;

public class OnEnterBattle : MonoBehaviour {
    private Camera cam;    

	// Use this for initialization
	private void Awake () 
    {
        cam = GetComponentInChildren<Camera>();
        gameObject.SetActiveRecursively(false);
	}

    void Start()
    {
        BattleValue.Instance.SetMinMaxCard(cam);
    }
}
