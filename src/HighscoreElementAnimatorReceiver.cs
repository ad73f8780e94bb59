/*
 * Relays rowWasHighlighted and resetFixtureRow calls from this object to parentElement.
 */
using UnityEngine;
public class HighscoreElementAnimatorReceiver : MonoBehaviour
{
    public HighscoreElement parentElement;

    public void rowWasHighlighted()
    {
        this.parentElement.rowWasHighlighted();
    }
    public void resetFixtureRow()
    {
        this.parentElement.resetFixtureRow();
    }
}
