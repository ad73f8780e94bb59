/*
 * Holds one inspector flag marking whether this build is a demo.
 */
using UnityEngine;

public class DemoController : SingletonMono<DemoController>
{
    public bool isDemoVersion;
}
