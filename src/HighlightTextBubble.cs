/*
 * Text bubble that, while hovered, asks its panel to highlight every athlete whose name appears in
 * its message, and clears the highlight when the pointer leaves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HighlightTextBubble : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
  public Text text;

  internal List<string> athleteNames;

  internal PostTournamentPanel panel;

  public void Setup(string message, List<string> allNames, PostTournamentPanel panel) {
    this.panel = panel;
    text.text = message;
    // Plain substring match, so a name contained inside a longer word or name also counts.
    athleteNames = allNames.Where(name => message.Contains(name)).ToList();
  }

  public void OnPointerEnter(PointerEventData pointerData) {
    panel.HighlightAthletes(athleteNames);
  }

  public void OnPointerExit(PointerEventData pointerData) {
    // An empty list is what clears the highlight.
    panel.HighlightAthletes(new List<string>());
  }
}
