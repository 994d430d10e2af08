/*
 * Two message kinds, iH2H at zero and iMagic at one, implicitly numbered.
 */
using UnityEngine;

public enum ExternalMsgType
{
	iH2H,
	iMagic,
}
