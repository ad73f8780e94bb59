/*
 * Each time it is enabled in the demo version, deactivates every listed object; otherwise it
 * leaves them untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurnOffIfDemo : MonoBehaviour
{
    public List<GameObject> objectsToTurnOff = new List<GameObject>();
    public void OnEnable()
    {
        if(DemoController.instance.isDemoVersion)
        {
            for(int i = 0; i < objectsToTurnOff.Count; i++)
            {
                objectsToTurnOff[i].SetActive(false);
            }
        }
    }
}
