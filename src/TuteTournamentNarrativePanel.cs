/*
 * When the panel moves in, plays a popup sound and, one frame later, shows the tournament intro
 * narrative; when that ends, the played round index is updated and the tournaments panel opens.
 */
using UnityEngine;

public class TuteTournamentNarrativePanel : MonoBehaviour{
  
  public void panelDidMoveIn(){

    AnimationHelper.playOnNextFrame(this, () => {
      NarrativeController.showNarrative("intro_tournament", "tute_intro_tournament", () => this.showTournament());
    });
    
    NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_popup_normal");
  }
  
  void showTournament(){
    TournamentController.instance.updateRoundIndexWeHavePlayed();
    MenuController.showUI("tournamentsPanel");
  }
  
  
}
