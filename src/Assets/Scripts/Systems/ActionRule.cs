/*
 * Holds one AI rule made of a target side, a characteristic, a comparison, a threshold and a
 * modifier, bound through reflection into delegates. The constructor resolves the names, and
 * applyRule picks the target from the given controller, reads its characteristic and returns the
 * modifier if the comparison holds, or -1 if it does not.
 */
using UnityEngine;
using System;
using System.Reflection;

public class ActionRule {
	private delegate int CaracGetter ();
	
	private delegate bool ConditionTest (int p1, int p2 );
		
	private string mStrId;
	private string mStrTarget;
	private string mStrCharac;
	private string mStrCondition;
	
	private Controller m_target;
	private Delegate m_condition;
	private int m_value;
	private int m_modifier;


    public string Id {
        get { return mStrId; }
    }


	/// <summary>
	/// target, charac and condition arrive as integer text, which XMLHelper turns into the names
	/// that the switches below compare against.
	/// </summary>
	public ActionRule(string id, string target, string charac, string condition, int value, int modifier) {
		mStrId = id;
		setTarget(XMLHelper.GetEditorEnumElementValue("Avatars", 2, int.Parse(target)));
		setCarac(XMLHelper.GetEditorEnumElementValue("Avatars", 3, int.Parse(charac)));
		setCondition(XMLHelper.GetEditorEnumElementValue("Avatars", 4, int.Parse(condition)));
		m_value = value;
		m_modifier = modifier;
	}
	
	public int applyRule(Controller ai) {
		// Any target name other than "AI" or "player" leaves m_target as the previous call left
		// it.
		switch (mStrTarget) {
			case "AI":
				m_target = ai;
				break;
			case "player":
				m_target = ai.mEnemy;
				break;
		}
		
		
		// The characteristic is the first argument and m_value the second, so with "sup" and a
		// value of 50 the rule fires when the getter returns 50 or more.
		if ((bool)m_condition.DynamicInvoke(GetCarac().DynamicInvoke(), m_value)) {
			return m_modifier;
		} else {
			return -1;
		}
	}
		
	private void setTarget(string target) {
		mStrTarget = target;
	}
		
	private void setCarac(string carac) {
		mStrCharac = carac;
	}
	
	/// <summary>
	/// The getter is rebuilt on each call, so it binds to whatever m_target currently is.
	/// </summary>
	private Delegate GetCarac() {
		switch (mStrCharac) {
			case "HP":
			return Delegate.CreateDelegate(typeof(CaracGetter), m_target, "GetHealthRatio");
			case "RP":
			return Delegate.CreateDelegate(typeof(CaracGetter), m_target, "GetRage");
			case "AP":
			return Delegate.CreateDelegate(typeof(CaracGetter), m_target, "GetActionPointRatio");
		}
		return null;
	}
		
	private void setCondition(string condition) {
		BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
		switch (condition) {
			case "sup":
				m_condition = Delegate.CreateDelegate(typeof(ConditionTest), typeof(ActionRule).GetMethod("GetMax", flags));
				break;
			case "inf":
				m_condition = Delegate.CreateDelegate(typeof(ConditionTest), typeof(ActionRule).GetMethod("GetMin", flags));
				break;
			case "eq":
				m_condition = Delegate.CreateDelegate(typeof(ConditionTest), typeof(ActionRule).GetMethod("Equal", flags));
				break;
		}
	}
	
	public static bool Equal(int a, int b) {
		return (a == b);
	}
	
	public static bool GetMax(int a, int b) {
		return (a >= b);
	}
	
	public static bool GetMin(int a, int b) {
		return (a <= b);
	}
}
