using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Narrative Events/Extended Example Narrative Event", fileName = "New Narrative Event", order = 1)]
public class NarrativeEventExtendedExample : NarrativeEvent
{

    public override bool willWorkWithRecipient(Athlete athlete)
    {
        bool isValid = base.willWorkWithRecipient(athlete);

        if (isValid == false)
        {
            //base function now deems it invalid, game it!
            return false;
        }

        //if we need to do any other checks, we can do it here

        return true;
    }

    public override bool willWorkWithInstigator(Athlete athlete)
    {
        bool isValid = base.willWorkWithInstigator(athlete);

        if (isValid == false)
        {
            //base function now deems it invalid, game it!
            return false;
        }

        //if we need to do any other checks, we can do it here

        return true;
    }

    public override void optionOutcomeOne()
    {
        base.optionOutcomeOne();
        //extra stuff we want only for this event if we ned it
    }

    public override void optionOutcomeTwo()
    {
        base.optionOutcomeTwo();
        //extra stuff we want only for this event if we ned it
    }

    public override void optionOutcomeThree()
    {
        base.optionOutcomeThree();
        //extra stuff we want only for this event if we ned it
    }

    /// <summary>
    /// Does nothing now. Slots four and five exist only so outcomes() can offer five choices.
    /// </summary>
    public void optionOutcomeFour()
    {
        //if we have a special event that has five decisions, we can build for it, just make sure in the jester event
        //that we make them available and use valid internal function names
    }

    public void optionOutcomeFive()
    {
        //if we have a special event that has five decisions, we can build for it, just make sure in the jester event
        //that we make them available and use valid internal function names
    }

    /// <summary>
    /// Adds outcomes four and five after the base three, so indices 0 to 2 match the base class.
    /// </summary>
    public override List<System.Action> outcomes()
    {
        List<System.Action> outcomeList = new List<System.Action>();
        outcomeList.Add(optionOutcomeOne);
        outcomeList.Add(optionOutcomeTwo);
        outcomeList.Add(optionOutcomeThree);
        outcomeList.Add(optionOutcomeFour);
        outcomeList.Add(optionOutcomeFive);
        return outcomeList;
    }

}
