/*
 * A component holding a private InventoryPopup reference and nothing else.
 */
using UnityEngine;

public class InventoryCardList : MonoBehaviour {

	InventoryPopup parent;
}
