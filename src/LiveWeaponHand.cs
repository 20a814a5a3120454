/*
 * Marks a child transform as an equipment mount. LivePropsManager reads hand to choose where to
 * parent each item.
 */
using UnityEngine;

public class LiveWeaponHand : MonoBehaviour
{
    public LeftOrRight hand;
}
