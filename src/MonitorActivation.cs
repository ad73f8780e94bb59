/*
 * Switches the emission colour of each monitor renderer's second material. Enabling the object
 * turns it black, and activateMonitor(true) fades from black to emissiveColor over 0.1 through
 * AnimationHelper.lerpMe.
 */
using UnityEngine;

public class MonitorActivation : MonoBehaviour {

    public MeshRenderer [] monitor;
    [ColorUsage(true, true)]
    public Color emissiveColor;

    MaterialPropertyBlock propBlock;
    
    void OnEnable()
    {
        activateMonitor(false);
    }

    public void activateMonitor(bool activate)
    {
        if (monitor.Length > 0)
        {
            // Ends any coroutine still running on this component before new colours are set.
            StopAllCoroutines();                                                    // now that we are persistent with emission
            for (int i = 0; i < monitor.Length; i++)
            {
                if (activate)
                    lerpColor(monitor[i], Color.black, emissiveColor);
                else
                    setMaterialProprtyBlockColor(monitor [i], Color.black);
            }
        }

    }

    void lerpColor(MeshRenderer myRenderer, Color a, Color b)
    {
        AnimationHelper.lerpMe(this, .1f, delegate (float lerpValue) {
            setMaterialProprtyBlockColor(myRenderer, Color.Lerp(a, b, lerpValue));
        });
    }

	void setMaterialProprtyBlockColor(MeshRenderer myRenderer, Color myColor)
	{   
       if(propBlock == null)
        propBlock = new MaterialPropertyBlock();

        // One property block is shared by all renderers. It is filled from each renderer before
        // only its emission colour is changed.
        myRenderer.GetPropertyBlock(propBlock, 1); //the material is our second material for some reason, though in theory we shouldn't need this
         propBlock.SetColor("_EmissionColor", myColor);
         myRenderer.SetPropertyBlock(propBlock, 1);
	}

}
