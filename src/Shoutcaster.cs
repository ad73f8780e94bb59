/*
 * Turns commentary notifications into scrolling chat bubbles while the panel is shown. Each
 * message is logged, then queued as narration or flavour, and switching kind flushes the other
 * queue. Update flushes both queues each frame and eases the stack upward until the newest bubble
 * reaches the top.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Shoutcaster : SingletonMono<Shoutcaster>
{
    public RectTransform messageParent;
    public RectTransform contentMask;
    public RectTransform expositionPrefab;
    public RectTransform flavourPrefab;
    public float scrollLerpFactor;
    public float spacing;

    /// <summary>
    /// Live bubbles in display order; the last one is the newest and drives the scroll.
    /// </summary>
    List<RectTransform> messages = new List<RectTransform>();
    List<BubbleContents> recent = new List<BubbleContents>();
    StringBuilder narrationQueue = new StringBuilder();
    StringBuilder flavourQueue = new StringBuilder();
    StringBuilder concatenation = new StringBuilder();
    bool lastMessageWasFlavour = false;

    void panelWillMoveIn()
    {
        NotificationServer.instance.addObserver(gameObject, "ShoutcastMessage", NewMessage);
        NotificationServer.instance.addObserver(gameObject, "ShoutcastFlavourMessage", NewFlavourMessage);
    }

    void panelWillMoveOut()
    {
        NotificationServer.instance.removeObserver(gameObject, "ShoutcastMessage");
        NotificationServer.instance.removeObserver(gameObject, "ShoutcastFlavourMessage");
        Clear();
    }

    void Clear()
    {
        foreach (var message in messages)
            Destroy(message.gameObject);
        messages.Clear();
    }

    void NewMessage(object note)
    {
        NewMessage(note.ToString(), false);
    }

    void NewFlavourMessage(object note)
    {
        NewMessage(note.ToString(), true);
    }

    void NewMessage(string text, bool isFlavour)
    {
        Append(concatenation, text);

        recent.Add(new BubbleContents { text = text, isFlavour = isFlavour });

        // After a flavour message, further flavour messages in a row are only logged, not queued,
        // until a narration message resets the flag.
        if (isFlavour && lastMessageWasFlavour) return;
        lastMessageWasFlavour = isFlavour;

        if (isFlavour)
        {
            if (narrationQueue.Length > 0)
                ShowMessages(expositionPrefab, narrationQueue);
            Append(flavourQueue, text);
        }
        else
        {
            if (flavourQueue.Length > 0)
                ShowMessages(flavourPrefab, flavourQueue);
            Append(narrationQueue, text);
        }
    }

    /// <summary>
    /// Drains the text gathered since the last call, so each message is returned only once.
    /// </summary>
    public string GetConcatenatedMessages()
    {
        string result = concatenation.ToString();
        concatenation.Clear();
        return result;
    }

    /// <summary>
    /// Hands over the list itself and starts a new one, so the caller owns what it receives.
    /// </summary>
    public List<BubbleContents> GetRecentMessages()
    {
        List<BubbleContents> result = recent;
        recent = new List<BubbleContents>();
        return result;
    }

    void Append(StringBuilder sb, string message)
    {
        if (sb.Length > 0)
            sb.Append(" ");
        sb.Append(message);
    }

    void ShowMessages(RectTransform prefab, StringBuilder sb)
    {
        var message = Instantiate(prefab, messageParent);
        message.GetComponentInChildren<Text>().text = sb.ToString();
        sb.Clear();
        message.anchoredPosition = Vector2.down * 200f;
        // The final position is set a frame later, once the bubble's height reflects its text.
        // With no bubbles yet, the missing position defaults to zero, so the first bubble sits at
        // minus (height + spacing).
        AnimationHelper.playOnNextFrame(this, () =>
        {
            message.anchoredPosition = (messages.LastOrDefault()?.anchoredPosition).GetValueOrDefault()
                + Vector2.down * (message.rect.height + spacing);
            messages.Add(message);
        });
    }

    void Update()
    {
        if (narrationQueue.Length > 0)
            ShowMessages(expositionPrefab, narrationQueue);

        if (flavourQueue.Length > 0)
            ShowMessages(flavourPrefab, flavourQueue);

        // Every bubble moves up by the newest bubble's offset times scrollLerpFactor and
        // deltaTime. For example, with the newest at y = -100, factor 5 and deltaTime 0.02, each
        // bubble rises 10 units, and the step shrinks as the newest nears zero.
        if (messages.Count > 0)
            if (messages[messages.Count - 1].anchoredPosition.y < 0.5f)
            {
                for (int i = 0; i < messages.Count; i++)
                {
                    messages[i].anchoredPosition -= messages[messages.Count - 1].anchoredPosition * scrollLerpFactor * Time.deltaTime;

                    if (messages[i].anchoredPosition.y > contentMask.rect.height)
                    {
                        Destroy(messages[i].gameObject);
                        // The index steps back after a removal so the next bubble is not skipped.
                        messages.RemoveAt(i--);
                    }
                }
            }
    }
}
