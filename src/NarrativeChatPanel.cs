/*
 * Runs a narrative section as a scrolling chat. Each bubble of the current section is taken from a
 * pool, queued hidden, then revealed one at a time, and every bubble already shown slides up by
 * the new one's height. Up to autoShowBubbleCount bubbles reveal on their own before the continue
 * button is needed, and the option buttons appear with the last bubble. Choosing an option runs
 * the outcome action paired with it, echoes its text in a narrator bubble and loads the linked
 * section, until a missing or terminal section closes the panel. setPanelContext must supply the
 * section before the panel moves in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NarrativeChatPanel : MonoBehaviour
{
	[Header("UI Elements")]
	public NarrativeOptionButton[]	options;
	public RectTransform	scrollContent;
	public RectTransform	windowContainer;
	public GameObject		continueButton;

	[Header("Chat Bubble Templates")]
	public NarrativeChatBubble bubbleTemplate;
	public NarrativeChatBubble narratorTemplate;
	public NarrativeChatBubble calloutTemplate;

	[Header("Item Show Config")]
	public int autoShowBubbleCount = 2;
	public float bubbleShiftTime = 0.35f;
	public float bubbleShfitTimeFast = 0.15f;

	[Header("Layout")]
	public float minScrollHeight = 400;

	private NarrativeSection 	section;
	/// <summary>
	/// Next position in outcomeActions to hand out, so actions are paired with options in the order
	/// those options are first shown.
	/// </summary>
	private int					indexOfAssignedOutcomes = 0;
	private Action				completion;
	private List<OptionOutcome> assignedOptionOutcomes = new List<OptionOutcome>();
	private List<Action>		outcomeActions = new List<Action>();

	private Queue<NarrativeChatBubble>	currentBubbles = new Queue<NarrativeChatBubble>();
	/// <summary>
	/// Every bubble revealed since the last reset; each shift moves all of them up together.
	/// </summary>
	private List<NarrativeChatBubble>	bubblesToMove = new List<NarrativeChatBubble>();

	private float			bubbleHeight = 0;
	private float			optionsHeight = 0;
	private TypedObjectPool<NarrativeChatBubble>	bubblePool;
	private TypedObjectPool<NarrativeChatBubble>	narratorPool;
	private TypedObjectPool<NarrativeChatBubble>	calloutPool;
	/// <summary>
	/// Remaining reveals before the chain stops; showBubble takes one from it.
	/// </summary>
	private int				autoShowBubbles;

	public void setPanelContext(object theContext)
	{
		// Expects a dictionary with the keys narrative, completion and outcomeActions, and
		// restarts outcome pairing from the first action.
		Dictionary<string, object> context = theContext as Dictionary<string, object>;
		section = context["narrative"] as NarrativeSection;
		completion = context["completion"] as Action;
		outcomeActions = context["outcomeActions"] as List<Action>;
		indexOfAssignedOutcomes = 0;
		assignedOptionOutcomes.Clear();
	}

	//called from the _UIController
	public void panelWillReShow()
	{
		SoundController.instance.lowerMusicMix();
		resetBubbles();
		updatePanelContents();
	}

	private void resetBubbles()
	{
		if (bubblePool == null)
		{
			// Pools are created on first use with 10 items each and kept across shows, while reset
			// runs on every show.
			bubblePool = new TypedObjectPool<NarrativeChatBubble>(bubbleTemplate, 10);
		}
		bubblePool.reset();
		if (narratorPool == null)
		{
			narratorPool = new TypedObjectPool<NarrativeChatBubble>(narratorTemplate, 10);
		}
		narratorPool.reset();
		if (calloutPool == null)
		{
			calloutPool = new TypedObjectPool<NarrativeChatBubble>(calloutTemplate, 10);
		}
		calloutPool.reset();
		currentBubbles.Clear();
		bubblesToMove.Clear();
		bubbleHeight = 0;
		autoShowBubbles = autoShowBubbleCount;
		scrollContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, minScrollHeight);
		// Halts coroutines run by this panel, so work started before the reset does not act on the
		// cleared queue.
		StopAllCoroutines();
	}

	//called from the _UIController
	public void panelWillMoveIn ()
	{
		SoundController.instance.lowerMusicMix();
		resetBubbles();
		updatePanelContents();
		NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_popup_normal");
	}

	public void panelWillMoveOut()
	{
		SoundController.instance.setMusicMixToStandard();
	}

	/// <summary>
	/// Queues every bubble of the section hidden, then either starts the reveal chain or, after an
	/// option was chosen, waits on the continue button. Callout bubbles come from their own pool,
	/// and narrator bubbles are never built here.
	/// </summary>
	private void updatePanelContents(bool autoShowFirstContent = true)
	{
		if (section == null)
		{
			return;
		}
		continueButton.SetActive(false);
		// Options stay hidden while bubbles play; placeOptions(false) only reserves room for one
		// option.
		placeOptions(false);
		for (int i = 0; i < section.bubbles.Count; i++)
		{
			NarrativeBubble bubble = section.bubbles[i];
			NarrativeChatBubble newBubble;
			if (bubble.isCallout())
			{
				newBubble = calloutPool.nextItem();
			}
			else
			{
				newBubble = bubblePool.nextItem();
			}
			newBubble.setBubble(bubble);

			newBubble.transform.SetAsLastSibling();
			newBubble.gameObject.SetActive(false);

			currentBubbles.Enqueue(newBubble);
		}
		if (autoShowFirstContent)
		{
			showNextBubble();
		}
		else
		{
			continueButton.SetActive(true);
		}
	}

	/// <summary>
	/// Shown height is 30 plus each valid option's preferred height plus 5, so two options of 60
	/// give 160. Hidden height is the last valid option's height plus 40, so 100.
	/// </summary>
	private void placeOptions(bool show)
	{
		optionsHeight = 30;
		float lastOptionHeight = 0;
		for (int i = 0; i < options.Length; i++)
		{
			if (options[i].setNarrative(section, i))
			{
				options[i].gameObject.SetActive(show);
				lastOptionHeight = options[i].GetComponent<LayoutElement>().preferredHeight;
				optionsHeight += options[i].GetComponent<LayoutElement>().preferredHeight + 5;

				// Pairing happens only when showing, skips options that already have an outcome,
				// and stops once outcomeActions is used up, so later options get none.
				if (!outcomeAlreadyAssigned(options[i].getOption()) && indexOfAssignedOutcomes < outcomeActions.Count && show)
				{
					OptionOutcome theOutcome = new OptionOutcome();
					theOutcome.theOption = options[i].getOption();
					theOutcome.theOutcome = outcomeActions[indexOfAssignedOutcomes];
					assignedOptionOutcomes.Add(theOutcome);
					indexOfAssignedOutcomes++;
				}
			}
		}
		if (show)
		{
			setOptionHeight(optionsHeight);
		}
		else
		{
			setOptionHeight(lastOptionHeight + 40);
		}
	}

	/// <summary>
	/// Reached through SendMessageUpwards from an option button; the paired outcome runs before the
	/// section changes.
	/// </summary>
	public void optionWasChosen(NarrativeOption theOption)
	{
		callOptionOutcome(theOption);
		NarrativeChatBubble newBubble = narratorPool.nextItem();
		newBubble.setContent(theOption.contentAsString());

		autoShowBubbles = autoShowBubbleCount;
		// Room is made first: shown bubbles shift up by the narrator bubble's height before it is
		// placed at the bottom.
		shiftBubblesUp(bubbleShfitTimeFast, newBubble.getShiftHeight());
		showBubble(newBubble);

		//switch to new section if necessary
		var nextSection = NarrativeController.instance.sectionWithKey(theOption.destinationKey());
		// A missing or terminal section ends the panel instead of rebuilding it.
		section = NarrativeController.processNarrative(nextSection);
		if (section == null || section.isTerminal())
		{
			completePanelAndSave();
			return;
		}
		// The new section's bubbles wait for the continue button rather than appearing straight
		// away.
		updatePanelContents(false);
	}

	/// <summary>
	/// Grows the scroll content once the running total passes minScrollHeight, so with a minimum of
	/// 400 a total of 450 sets it to 450.
	/// </summary>
	private void shiftBubblesUp(float time, float shiftHeight)
	{
		bubbleHeight += shiftHeight;
		if (bubbleHeight > minScrollHeight)
		{
			scrollContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bubbleHeight);
		}

		for (int i = 0; i < bubblesToMove.Count; i++)
		{
			NarrativeChatBubble nextBubble = bubblesToMove[i];
			nextBubble.moveUp(shiftHeight, time);
		}
	}

	/// <summary>
	/// Animates the scroll viewport, the parent of scrollContent, over 0.2 seconds to the window
	/// height minus the option area height; a 1000 window with 160 of options gives 840.
	/// </summary>
	private void setOptionHeight(float height)
	{
		float maxHeight = windowContainer.rect.size.y;
		maxHeight -= height;
		RectTransform rect = scrollContent.parent.GetComponent<RectTransform>();
		float startHeight = rect.rect.size.y;

		AnimationHelper.lerpMe(this, 0.2f, (lerpValue) => {
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(startHeight, maxHeight, lerpValue));
		}, () => {
		});
	}

	/// <summary>
	/// Shifts shown bubbles by the height of the head of the queue without removing it, then
	/// dequeues and shows it after bubbleShiftTime; an empty queue only shows the options.
	/// </summary>
	private void showNextBubble()
	{
		continueButton.SetActive(false);
		if (currentBubbles.Count == 0)
		{
			placeOptions(true);
			return;
		}
		shiftBubblesUp(bubbleShiftTime, currentBubbles.Peek().getShiftHeight());
		if (currentBubbles.Count == 1)
		{
			placeOptions(true);
		}
		AnimationHelper.playAfterDelay(this, bubbleShiftTime, processNextBubble);
	}

	//after the delay for resizing the scroll window
	private void processNextBubble()
	{
		// The queue may have been cleared by a reset during the delay.
		if (currentBubbles.Count == 0)
		{
			return;
		}
		NarrativeChatBubble nextBubble = currentBubbles.Dequeue();

		showBubble(nextBubble);

		// With autoShowBubbleCount 2 and four bubbles queued, two reveal in a chain, leaving the
		// budget at 0 and the continue button shown for the other two.
		if (autoShowBubbles > 0 && currentBubbles.Count > 0)
		{
			showNextBubble();
			return;
		}
		if (currentBubbles.Count > 0)
		{
			continueButton.SetActive(true);	
		}
	}

	public void showBubble(NarrativeChatBubble nextBubble)
	{
		autoShowBubbles -= 1;
		nextBubble.transform.SetAsLastSibling();
		nextBubble.gameObject.SetActive(true);

		var bubblePosition = nextBubble.transform.localPosition;
		// The bubble is placed at half its shift height, so a height of 80 gives a local y of 40.
		bubblePosition.y = nextBubble.getShiftHeight() / 2;
		nextBubble.transform.localPosition = bubblePosition;

		bubblesToMove.Add(nextBubble);
	}

	public void continueButtonWasPressed()
	{
		autoShowBubbles = autoShowBubbleCount;
		showNextBubble();
	}

	//called from the manager itself, e.g. _UIManager for fullscreen panels, _PopupManager for modal panels
	public void closeButtonPressed()
	{
		// Closing early still runs one outcome: the one paired with the most recently paired
		// option.
		if (assignedOptionOutcomes.Count > 0)
		{
			callOptionOutcome(assignedOptionOutcomes[assignedOptionOutcomes.Count - 1].theOption);
		}
		completePanelAndSave();
	}

	public bool outcomeAlreadyAssigned(NarrativeOption option)
	{
		for (int i = 0; i < assignedOptionOutcomes.Count; i++)
		{
			if (option == assignedOptionOutcomes[i].theOption)
			{
				return true;
			}
		}
		return false;
	}

	public void callOptionOutcome(NarrativeOption option)
	{
		// Runs every entry paired with the option by reference, and nothing for an unpaired
		// option; placeOptions adds at most one entry per option.
		for (int i = 0; i < assignedOptionOutcomes.Count; i++)
		{
			if (option == assignedOptionOutcomes[i].theOption)
			{
				assignedOptionOutcomes[i].theOutcome();
			}
		}
	}

	private void completePanelAndSave()
	{
		// The UI is popped before the completion runs, and the game is saved after both.
		MenuController.popUI();
		if (completion != null)
		{
			completion();
		}
		GameSaveController.instance.saveState();
	}
}

public class OptionOutcome
{
	public NarrativeOption	theOption;
	public Action			theOutcome;
}
