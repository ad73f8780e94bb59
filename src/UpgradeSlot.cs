/*
 * Unity component that holds a single public string key.
 */
using UnityEngine;

public class UpgradeSlot : MonoBehaviour
{
    public string slotKey;
}
