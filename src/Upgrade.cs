/*
 * Holds an upgrade key and tier; setMeta fetches that tier's meta from FacilityController.
 */
using UnityEngine;

public class Upgrade : MonoBehaviour
{
    public string upgradeKey;

    public UpgradeMeta meta;

    public int tier = 1;

    public void setMeta()
    {
        meta = FacilityController.instance.getUpgradeMetaForTier(upgradeKey, tier);
    }
}
