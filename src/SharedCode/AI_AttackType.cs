/// <summary>
/// Nineteen attack values in three blank-line groups; None is zero and POKERBLITZ is eighteen.
/// </summary>
public enum AI_AttackType
{
    None,
    ANY,
    RUNIC,
    FEAR,
    DIVINITY,
    DOOM,
    GLORY,
    FATE,

    Fire,
    Iron,
    Nature,
    Thunder,
    Ice,
    Poison,
    Melee,
    Neutral,

    RP,
    AP,
    POKERBLITZ,
};
