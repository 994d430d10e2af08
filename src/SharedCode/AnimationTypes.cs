/// <summary>
/// Nine animation kinds, AttackSpell at zero through PowerCardIcon at eight, in declaration order.
/// </summary>
public enum AnimationTypes
{
	AttackSpell,
	ShieldSpell,
	HealSpell,
	BuffSpell,
	DeBuffSpell,
	DispellSpell,
	PowerCardAnim,
	PowerCardPrefab,
	PowerCardIcon,
}
