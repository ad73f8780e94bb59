/*
 * Component holding only a facility upgrade key string.
 */
using UnityEngine;

public class UpgradeSlotProxy : MonoBehaviour {

    public string facilityUpgradeKey;
}
