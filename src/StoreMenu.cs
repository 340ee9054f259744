/*
 * Declares no members; the scene builder still adds it as a menu.
 */
using UnityEngine;

public class StoreMenu : MonoBehaviour {

}
