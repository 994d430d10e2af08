/*
 * Drives a fill bar and its two text labels from a Controller each frame. In life mode it shows
 * health. Otherwise it shows rage, but only while a battle is current and its rules enable rage;
 * when they don't, it hides itself. The fill is set as the bar's local x scale, equal to current
 * divided by max.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(GUIGraphic))]
public class UnityBar : MonoBehaviour 
{
    private const string HPString = "HP {0}/{1}";
    private const string RPString = "RP {0}/{1}";

    public bool isLife = true;
	
	public Controller controller;
	
	private int current;
	
	public GUIGraphic bar;
	public TextMesh text;
	public TextMesh textShadow;
	
	float width;
	
	void Awake()
	{
		// Falls back to the GUIGraphic on this object when none is assigned; RequireComponent
		// ensures one exists.
		if(bar == null)
			bar = GetComponent<GUIGraphic>();
	}
	
	void Start()
	{
		width = bar.width;
	}
	
	void Update()
	{
		if(controller != null)
		{
            if (isLife)
            {

                text.text = String.Format(HPString, controller.mCurrentHealth, controller.MaxHealth);
                textShadow.text = String.Format(HPString, controller.mCurrentHealth, controller.MaxHealth);
                current = controller.mCurrentHealth;

                Vector3 s = bar.transform.localScale;
                // For example, 30 of 120 health gives an x scale of 0.25. A max of zero gives 0
                // instead of dividing by zero. The ratio is not clamped.
                s.x = (controller.MaxHealth == 0) ? 0 : (float)current / (float)controller.MaxHealth;
                bar.transform.localScale = s;
            }
            else if(Manager<BattleData, BattleManager>.Instance.Current != null)
            {
                if (Manager<BattleData, BattleManager>.Instance.Current.Rules.rage_Enabled)
                {

                    text.text = String.Format(RPString, controller.Rage, controller.MaxRage);
                    textShadow.text = String.Format(RPString, controller.Rage, controller.MaxRage);
                    current = controller.Rage;

                    Vector3 s = bar.transform.localScale;
                    s.x = (controller.MaxRage == 0) ? 0 : (float)current / (float)controller.MaxRage;
                    bar.transform.localScale = s;
                }
                else
                {
					// Once this object is inactive, Update stops running, so the bar stays hidden
					// until something reactivates it.
					text.gameObject.active = false;
					textShadow.gameObject.active = false;
						
                	this.gameObject.active = false; // Don't display when the rage bar is disabled.
                }
            }
		}
	}
}
