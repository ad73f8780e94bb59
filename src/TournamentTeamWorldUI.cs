/*
 * Keeps one side's in-match HUD in step with a team of five champions: toughness, damage and
 * respawn bars, status icons, highlight icons, name labels and skill-shot elements. Setup pairs
 * the inspector arrays, slot by slot, with the team's champions and stores the pairs in
 * per-champion dictionaries; every later handler finds its widgets through those dictionaries.
 * Notification handlers registered in Setup animate bars and icons when match events are posted,
 * while Update polls each frame for dead champions and their respawn progress. Two static
 * accessors find the player-side and CPU-side instances in the scene by the isPlayer flag.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentTeamWorldUI : MonoBehaviour{
  private static TournamentTeamWorldUI _playerInstance;
  public static TournamentTeamWorldUI playerInstance{
    get{
      // First throws if no instance in the scene has isPlayer set; because Unity's == treats a
      // destroyed object as null, the search runs again after the cached instance is destroyed.
      if(_playerInstance == null)
        _playerInstance = FindObjectsOfType<TournamentTeamWorldUI>().First(ui => ui.isPlayer);
      return _playerInstance;
    }
  }
  private static TournamentTeamWorldUI _cpuInstance;
  public static TournamentTeamWorldUI cpuInstance{
    get{
      if(_cpuInstance == null)
        _cpuInstance = FindObjectsOfType<TournamentTeamWorldUI>().First(ui => !ui.isPlayer);
      return _cpuInstance;
    }
  }

  /// <summary>
  /// Each widget array is indexed by slot and matched to team.champions by position in Setup, so
  /// each needs at least five elements.
  /// </summary>
  public Image[] toughnessBars;
  public Image[] respawnBars;
  public Image[] damageBars;
  public TournamentAthleteBarHighlight[] barHighlights;
  public SVGImporter.SVGImage[] statusIcons;  // displayed to the side of the toughness bar; indicates if athlete is dead etc
  
  public TournamentChampionUIElements[] ChampionUIElements;
  public Text[] nameLabel;
  public bool isPlayer;
  private Color darkGrey = new Color(0.35f, 0.35f, 0.35f, 1.0f);
  public SVGImporter.SVGAsset deadIcon;  //skull
  public SVGImporter.SVGAsset travelIcon;  //paper plane
  public SVGImporter.SVGAsset engagedIcon;  // sword
  public float highlightIconDuration;
  public SVGImporter.SVGRenderer teamBannerLogo;
  /// <summary>
  /// Area of the template logo's bounds, measured once, so that every team logo set later can be
  /// scaled to cover the same area.
  /// </summary>
  private float teamBannerTargetArea;
  private Vector2 teamBannerBaseScale;
  private MatchTeam team;
  private bool initialised;
  /// <summary>
  /// Bar colours as they were at the first Setup, before any travel tint was applied.
  /// </summary>
  private Color[] toughnessBarColors;

  /// <summary>
  /// Rebuilt on every Setup and keyed by champion, so a handler given a champion in a notification
  /// can find its widgets; champions of the other team are absent, which lets several handlers
  /// ignore them.
  /// </summary>
  private Dictionary<ChampionInstance, Image> toughnessBarsByChamp = new Dictionary<ChampionInstance, Image>();
  private Dictionary<ChampionInstance, Color> toughnessBarColorsByChamp = new Dictionary<ChampionInstance, Color>();
  private Dictionary<ChampionInstance, Image> respawnBarsByChamp = new Dictionary<ChampionInstance, Image>();
  private Dictionary<ChampionInstance, Image> damageBarsByChamp = new Dictionary<ChampionInstance, Image>();
  private Dictionary<ChampionInstance, TournamentAthleteBarHighlight> barHighlightsByChamp = new Dictionary<ChampionInstance, TournamentAthleteBarHighlight>();
  private Dictionary<ChampionInstance, TournamentChampionUIElements> championUIElementsByChamp = new Dictionary<ChampionInstance, TournamentChampionUIElements>();
  private Dictionary<ChampionInstance, SVGImporter.SVGImage> statusIconsByChamp = new Dictionary<ChampionInstance, SVGImporter.SVGImage>();

  private Dictionary<ChampionInstance, HighlightIcon> highlightIconsByChamp = new Dictionary<ChampionInstance, HighlightIcon>();
  
  
  /// <summary>
  /// Can run once per match; the observers and the banner and colour measurements are set up only
  /// on the first call, so repeated calls do not register the same observers again.
  /// </summary>
  public void Setup(MatchTeam team){
    if(initialised == false){
      initialised = true;
      NotificationServer.instance.addObserver(gameObject, "UpdateTeamWorldUI", () => UpdateGraphics());
      NotificationServer.instance.addObserver(gameObject, "MatchHighlight", (object note) => Highlight(note));
      NotificationServer.instance.addObserver(gameObject, "UpdateTeamWorldUIOnRespawn", () => UpdateRespawnGraphics());
      NotificationServer.instance.addObserver(gameObject, "DisableChampionHighlight", () => DisableHighlights());

      NotificationServer.instance.addObserver(gameObject, "ActivateSkillShotTimer", (object note) => ActivateSkillShotTimerForChampion(note));
      NotificationServer.instance.addObserver(gameObject, "ActivateSkillShotPerfectHoldForChampion", (object note) => ActivateSkillShotPerfectHoldForChampion(note));
      NotificationServer.instance.addObserver(gameObject, "DeactivateSkillShotTimer", (object note) => DeactivateSkillShotTimerForChampion(note));
      NotificationServer.instance.addObserver(gameObject, "UseSkillShot", (object note) => SkillShotActivatedForChampion(note));
      
      var templateBounds = teamBannerLogo.vectorGraphics.bounds;
      teamBannerTargetArea = templateBounds.size.x * templateBounds.size.y;
      teamBannerBaseScale = teamBannerLogo.transform.localScale;
      // Read here, before the loop below tints every bar for travel, so later matches still get
      // the bar's own colour.
      toughnessBarColors = toughnessBars.Select(bar => bar.color).ToArray();
    }
    this.team = team;  
    this.toughnessBarsByChamp.Clear();
    this.toughnessBarColorsByChamp.Clear();
    this.respawnBarsByChamp.Clear();
    this.damageBarsByChamp.Clear();
    this.barHighlightsByChamp.Clear();
    this.statusIconsByChamp.Clear();
    this.highlightIconsByChamp.Clear();
    this.championUIElementsByChamp.Clear();
    if(TournamentController.instance.verboseLogging) MDebug.LogFern($"[TOURNAMENT] Setting up UI elements for team {team.teamName}", this);
    // Reads team.champions[0] to [4] directly, so the team needs at least five champions.
    for(int i = 0;i < 5;++i)
    {
      var champion = team.champions[i];
      var championUI = this.ChampionUIElements[i];
      
      // set up HP bars and respawn bars
      this.toughnessBarsByChamp[champion] = this.toughnessBars[i];
      this.toughnessBars[i].fillAmount = 1.0f;
      // The bar's own colour, captured at the first setup before any travel tint, so a later
      // match starts from it and not from the tint the previous match left.
      this.toughnessBarColorsByChamp[champion] = toughnessBarColors[i];
      
      // set up damage bars and respawn bars
      this.damageBarsByChamp[champion] = this.damageBars[i];
      this.damageBars[i].fillAmount = 0.0f;
      
      this.barHighlightsByChamp[champion] = this.barHighlights[i];
      barHighlights[i].updatedParticleDuration(highlightIconDuration);

      this.respawnBarsByChamp[champion] = this.respawnBars[i];
      this.respawnBars[i].fillAmount = 0.0f;
      this.respawnBarsByChamp[champion].gameObject.SetActive(false);
      

      var statusIcon = statusIcons[i];
      statusIconsByChamp[champion] = statusIcon;
      statusIcon.vectorGraphics = null;
      
      // Takes the text after the first ']' and before any second one; "[ABC]Rex" splits to "[ABC"
      // and "Rex", showing "Rex". A name with no ']' yields a one-element array and split[1]
      // throws.
      var split = champion.name.Split(new char[]{']'});
      nameLabel[i].text = split[1];

      var highlightIcons = championUI.highlightIcons;
      this.highlightIconsByChamp[champion] = highlightIcons;
      highlightIcons.fade.alpha = 0;

      // Slots are passed in reverse: slot 0 gets 4 and slot 4 gets 0.
      championUI.setAthlete(champion.athlete, champion, 4 - i);
      championUI.UpdateSkillShotFill(0);
      championUI.tournamentXPBar.initializeXPBar();
      
      if(TournamentController.instance.verboseLogging) MDebug.LogFern($"[TOURNAMENT] Set up UI elements for champion {champion.name}", championUI);
      this.championUIElementsByChamp[champion] = championUI;

      // Every champion starts with a full bar in the travel tint and no status icon.
      setBarColourForTravel(champion);
    }
    teamBannerLogo.vectorGraphics = team.team.teamLogo;
    Vector2 originalSize = team.team.teamLogo.bounds.size;
    // Scales the logo so its area matches the template's; with a 2x1 template (area 2) and a 4x2
    // logo (area 8), the factor is sqrt(2/8) = 0.5.
    teamBannerLogo.transform.localScale = teamBannerBaseScale * Mathf.Sqrt(teamBannerTargetArea / (originalSize.x * originalSize.y));
  }  
 
  // display champion toughness bar, and determine if to display respawn icon
  void Update(){
    // When the match ends, team is cleared so this and the notification handlers that check team
    // stop working until the next Setup.
    if(team == null) return;
    if(TournamentMatch.current == null){
      if(team != null)
        this.team = null;
      return;
    }
    foreach(var champion in team.champions){
      // Skips champions that Setup did not map.
      if(this.respawnBarsByChamp.ContainsKey(champion) == false) continue;
      if(champion.championState == ChampionState.dead){
        // Comparing against the current icon stops the pop animation from restarting every frame
        // while the champion stays dead.
        if(this.statusIconsByChamp[champion].vectorGraphics != this.deadIcon){
          statusIconsByChamp[champion].rectTransform.localScale = Vector3.zero;
          statusIconsByChamp[champion].vectorGraphics = this.deadIcon;
          AnimationHelper.lerpMe(this, 0.25f, AnimationHelper.instance.curveWithType(AnimationCurveType.popFromZeroAndReturn), (lerpValue) => {
            statusIconsByChamp[champion].rectTransform.localScale = Vector3.one * AnimationHelper.lerpNoClamp(0, 1, lerpValue);
          });
        }
        this.toughnessBarsByChamp[champion].fillAmount = 0.0f;
        this.respawnBarsByChamp[champion].gameObject.SetActive(true);
        // InverseLerp clamps to 0 to 1; with knockedOutOnRound 3, respawnOnRound 6 and
        // fractionalRound 3.5, the value 4.5 gives (4.5 - 3) / 3 = 0.5.
        this.respawnBarsByChamp[champion].fillAmount = Mathf.InverseLerp(champion.knockedOutOnRound, champion.respawnOnRound, TournamentMatch.current.fractionalRound + 1);
      }else{
        // Resets only when the bar has fill, so living champions do not toggle the object every
        // frame.
        if(this.respawnBarsByChamp[champion].fillAmount > 0.0){
          this.respawnBarsByChamp[champion].fillAmount = 0.0f;
          this.respawnBarsByChamp[champion].gameObject.SetActive(false);
        }
      }
    }
  }
  
  void Highlight(object note){
    var instance = (TournamentMatch.HighlightInstance)note;
    // Highlights for champions of the other team are ignored.
    if(this.highlightIconsByChamp.ContainsKey(instance.champion) == false) return;
    this.highlightIconsByChamp[instance.champion].Show(instance);
    this.barHighlightsByChamp[instance.champion].animateHighlight();
  }
  
  /// <summary>
  /// Animates bars only for engaged or dead champions; champions in other states keep their bars as
  /// they are.
  /// </summary>
  void UpdateGraphics(){
    if(this.team?.champions == null) return;
    foreach(var champion in team.champions){
      try{
        // Fills are read before the lerps start, so both animations run from the values at the
        // moment of the call.
        float currentHP = this.toughnessBarsByChamp[champion].fillAmount;
        float currentDamage = this.damageBarsByChamp[champion].fillAmount;

        if(champion.championState == ChampionState.engaged || champion.championState == ChampionState.dead){
          if(champion.championState != ChampionState.dead){
            // Engaged champions drop the travel tint and return to their own bar colour.
            toughnessBarsByChamp[champion].color = toughnessBarColorsByChamp[champion];
            if(statusIconsByChamp[champion].vectorGraphics != this.engagedIcon){
              statusIconsByChamp[champion].rectTransform.localScale = Vector3.zero;
              statusIconsByChamp[champion].vectorGraphics = this.engagedIcon;
              AnimationHelper.lerpMe(this, 0.25f, AnimationHelper.instance.curveWithType(AnimationCurveType.popFromZeroAndReturn), (lerpValue) => {
                statusIconsByChamp[champion].rectTransform.localScale = Vector3.one * AnimationHelper.lerpNoClamp(0, 1, lerpValue);
              });
            }
          }
          // The damage bar moves over 0.35s to where the toughness bar was, while the toughness
          // bar reaches its new value in 0.25s, so the lost part stays visible briefly before the
          // damage bar catches up.
          AnimationHelper.lerpMe(this, 0.35f, (lerpValue) => {
            damageBarsByChamp[champion].fillAmount = Mathf.Lerp(currentDamage, currentHP, lerpValue);
          });
          AnimationHelper.lerpMe(this, 0.25f, (lerpValue) => {
            // The cast makes the division floating-point: 30 of 120 toughness gives 0.25.
            toughnessBarsByChamp[champion].fillAmount = Mathf.Lerp(currentHP, (float)champion.currToughness / champion.maxToughness, lerpValue);
            barHighlightsByChamp[champion].arrowFillBar.fillAmount = toughnessBarsByChamp[champion].fillAmount;
          });
        }
      }catch(System.Exception e){ 
        // Logs the champion, the team list and the dictionary keys, then carries on with the next
        // champion.
        MDebug.Log("exception in changing toughness bar: " + e.Message + "; champion name: " + (champion?.name ?? "null") + "; champions in team: " + string.Join(", ", this.team.champions.Select(c => c?.name).ToArray()) + "; champions in dictionary: " + string.Join(", ", this.toughnessBarsByChamp.Keys.Select(c => c?.name).ToArray()));
      }
      // Outside the try, so it runs for each champion whether or not the bar update succeeded.
      championUIElementsByChamp[champion].updateChampionLevel();
    }
    UpdateSkillShotFill();
  }
  /// <summary>
  /// A respawned champion's bar returns to full in the travel tint.
  /// </summary>
  void UpdateRespawnGraphics(){
    
    if(team?.champions == null) return;

    foreach(ChampionInstance champion in team.champions){
      if(champion.championState == ChampionState.respawned){
        setBarColourForTravel(champion);
      }
    }
  }
  /// <summary>
  /// Flashes the bar nearly white (5% toward its own colour), then fades it over 0.2s to an even
  /// mix of dark grey and its own colour at 0.8 alpha; the completion sets that final colour
  /// exactly.
  /// </summary>
  void setBarColourForTravel(ChampionInstance champion){
    // animate bar color
    Color flashColor = Color.Lerp(Color.white, toughnessBarColorsByChamp[champion], 0.05f);
    Color travellingBarColor = Color.Lerp(darkGrey, toughnessBarColorsByChamp[champion], 0.5f);
    travellingBarColor.a = 0.8f;
    
    this.toughnessBarsByChamp[champion].fillAmount = 1;
    statusIconsByChamp[champion].vectorGraphics = null;

    AnimationHelper.lerpMe(this, 0.2f, (lerpValue) => {
      toughnessBarsByChamp[champion].color = Color.Lerp(flashColor, travellingBarColor, lerpValue);
    },
    () => { toughnessBarsByChamp[champion].color = travellingBarColor; });
  }
  
  /// <summary>
  /// Pushes each champion's current skillCharge to its skill-shot element.
  /// </summary>
  void UpdateSkillShotFill(){
    foreach(var champion in team.champions){
      championUIElementsByChamp[champion].UpdateSkillShotFill(champion.skillCharge);
    }
  }
  /// <summary>
  /// Note is cast with as; a null or unmapped champion makes the lookup throw, and the empty catch
  /// discards it, so the other team's instance ignores the event.
  /// </summary>
  private void ActivateSkillShotTimerForChampion(object note){
    try{
      var champion = note as ChampionInstance;
      championUIElementsByChamp[champion].activateSkillShotTimer();
    } catch {}
  }
    private void ActivateSkillShotPerfectHoldForChampion(object note){
    try{
      var champion = note as ChampionInstance;
      championUIElementsByChamp[champion].skillShotShowPerfectHold();
    } catch {}
  }
  
  private void DeactivateSkillShotTimerForChampion(object note){
    try{
      var champion = note as ChampionInstance;
      championUIElementsByChamp[champion].resetSkillShotAnimator();
    } catch {}
  }
  
  /// <summary>
  /// Expects a dictionary note with "champion" and "perfect" entries.
  /// </summary>
  private void SkillShotActivatedForChampion(object note){
    var dict = note as Dictionary<string, object>;
    var champion = dict["champion"] as ChampionInstance;
    var perfect = (bool)dict["perfect"];
    
    if(championUIElementsByChamp.ContainsKey(champion) == false) return;
    
    string skillShotName = null;
    // Chooses a skill-shot label by champion class; any other class leaves it null.
    switch(champion.champion.championClass){
      case ChampionClass.fighter:
        skillShotName = "Charge";
        break;
      case ChampionClass.carry:
        skillShotName = "Nuke";
        break;
      case ChampionClass.tank:
        skillShotName = "Shield";
        break;
      case ChampionClass.support:
        skillShotName = "Energise";
        break;
    }
    championUIElementsByChamp[champion].skillShotActivated(perfect, skillShotName);
    MDebug.LogPurple($"WORLD UI SkillShotActivatedForChampion{champion.name}");    
  }
  
  private void ActivateSkillShotTimer(){
    foreach(var champion in team.champions){
      championUIElementsByChamp[champion].activateSkillShotTimer();
    }
  }

  /// <summary>
  /// Only dead champions have their highlight icon and bar highlight cross-faded to the hidden
  /// state.
  /// </summary>
  void DisableHighlights(){
    if(this.team?.champions == null) return;
    foreach(ChampionInstance champion in team.champions){
      if(champion.championState == ChampionState.dead){
        highlightIconsByChamp[champion].animator.CrossFade("Hidden", 0.05f);
        barHighlightsByChamp[champion].animator.CrossFade("Hidden", 0.05f);
      }
    }
  }
}
