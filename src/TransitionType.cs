/*
 * Declares two enums; each defaults to its first member, None or After.
 */
using UnityEngine;

public enum TransitionType { None, FadeInNextScene, FadeOutThisScene }

public enum WindowShowingType { After, On, ShowAndHideOther }
