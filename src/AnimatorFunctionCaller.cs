using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Lets an animation event call whatever UnityEvent is set in the Inspector.
/// </summary>
public class AnimatorFunctionCaller : MonoBehaviour
{
    public UnityEvent eventToFire;

    /// <summary>
    /// This function will call an events we need to, used for when the animator is dropping down
    /// </summary>
    public void fireEvent()
    {
        eventToFire?.Invoke();
    }
}
