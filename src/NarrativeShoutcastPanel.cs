/*
 * Keeps a running feed of commentary bubbles. Static helpers make sure the shoutcast panel is
 * showing, build a section for two athletes through NarrativeController and add it as a color or
 * explainer bubble on the panel found in the scene. Each add takes a bubble from its pool, moves
 * it to the end of the sibling order and then trims the pools. The pools are created only in
 * panelWillMoveIn, so it must have run before any shout is added.
 */
using UnityEngine;
using UnityEngine.UI;

public class NarrativeShoutcastPanel : MonoBehaviour
{
	public NarrativeChatBubble explainerTemplate;
	public NarrativeChatBubble colorTemplate;
	public NarrativeChatBubble narratorTemplate;

	private TypedObjectPool<NarrativeChatBubble>	explainerPool;
	private TypedObjectPool<NarrativeChatBubble>	colorPool;
	private TypedObjectPool<NarrativeChatBubble>	narratorPool;


	public void panelWillMoveIn()
	{
		if (explainerPool == null)
		{
			explainerPool = new TypedObjectPool<NarrativeChatBubble>(explainerTemplate, 10);
		}
		if (colorPool == null)
		{
			colorPool = new TypedObjectPool<NarrativeChatBubble>(colorTemplate, 10);
		}
		if (narratorPool == null)
		{
			narratorPool = new TypedObjectPool<NarrativeChatBubble>(narratorTemplate, 10);
		}
	}

	public void addExplainerShout(NarrativeSection theSection)
	{
		var newBubble = explainerPool.nextItem();
		newBubble.setContent(theSection.contentAsString());
		newBubble.transform.SetAsLastSibling();
		cleanShouts();
	}

	public void addColorShout(NarrativeSection theSection)
	{
		var newBubble = colorPool.nextItem();
		newBubble.setContent(theSection.contentAsString());
		newBubble.transform.SetAsLastSibling();
		cleanShouts();
	}

	private void cleanShouts()
	{
		cleanPool(colorPool);
		cleanPool(explainerPool);
		cleanPool(narratorPool);
	}

	/// <summary>
	/// Returns only the first item once a pool holds more than 15, so each add trims at most one
	/// bubble per pool.
	/// </summary>
	private void cleanPool(TypedObjectPool<NarrativeChatBubble> pool)
	{
		if (pool.Count > 15)
		{
			pool.returnToPool(pool[0]);
		}
	}

	private static void showShoutPanel()
	{
		if (!MenuController.panelIsShowing("ShoutcastPanel"))
		{
			MenuController.showUI("ShoutcastPanel");
		}
	}

    public static void shoutCastColor(string narrativeID, string fileID, Athlete player1, Athlete player2)
    {
		showShoutPanel();
		var section = NarrativeController.processNarrativeWithPlayers(narrativeID, fileID, player1, player2);

		// The panel is looked up after the show request; a missing panel or section is logged and
		// the shout dropped.
		var panel = GameObject.FindObjectOfType<NarrativeShoutcastPanel>();
		if (panel == null || section == null)
		{
			MDebug.LogRed("something bad has happened");
			return;
		}
		panel.addColorShout(section);
    }

    /// <summary>
    /// Like the color shout, this rejects a null section before using it.
    /// </summary>
    public static void shoutcastEvent(string narrativeID, string fileID, Athlete player1, Athlete player2)
    {
		showShoutPanel();
        var section = NarrativeController.processNarrativeWithPlayers(narrativeID, fileID, player1, player2);

		var panel = GameObject.FindObjectOfType<NarrativeShoutcastPanel>();
		if (panel == null)
		{
			MDebug.LogRed("something bad has happened, no panel");
			return;
		}
		else if (section == null)
		{
			MDebug.LogRed("something bad has happened, no section");
			return;
		}
		panel.addExplainerShout(section);
    }

}
