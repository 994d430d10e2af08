/// <summary>
/// Six states, BeginConversation at zero through ChoiceDone at five, in declaration order.
/// </summary>
public enum BattleConversationState {
	BeginConversation,
	EndConversation,
	NewDialog,
	ShowDialog,
	ShowChoice,
	ChoiceDone,
}
