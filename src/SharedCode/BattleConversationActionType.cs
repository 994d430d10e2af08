/// <summary>
/// Eleven action kinds, LightIntensity at zero through ShowInventory at ten, implicitly numbered.
/// </summary>
public enum BattleConversationActionType {
	LightIntensity,
	LightIntensityTag,
	GUIColor,
	GameObjectColor,
	MultipleGameObjectColor,
	SetGameObjectActive,
	FadeCards,
	PopWindow,
	Wait,
	ShowPokerHelper,
	ShowInventory
}
