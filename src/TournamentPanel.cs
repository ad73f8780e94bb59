/*
 * Drives the tournament match screen. When the panel starts moving in, it starts the next
 * tournament match and lays out team names, stats boxes, tower graphics and travel markers, then
 * redraws them as notifications arrive. Dominance notifications animate the line of battle, both
 * bar fills and both momentum arrows with their particles in one shared lerp. Travel notifications
 * move one marker per champion slot, and tower events flash, shrink or remove tower graphics and
 * post notifications of their own. Observers are added in panelWillMoveIn and removed in
 * panelWillMoveOut, so the two calls must come in pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using SVGImporter;

public class TournamentPanel : MonoBehaviour {

	public TeamBarElements playerBar;
	public TeamBarElements opponentBar;
	public TournamentStatsBox playerStats, opponentStats;

	public RectTransform dominanceBar, lineOfBattle;

	/// <summary>
	/// Seconds taken by each line-of-battle, bar-fill and travel-marker animation.
	/// </summary>
	public float battleLineMotionDuration;
	/// <summary>
	/// Texture repeats across a momentum box at full scale; it is multiplied by the box's x scale
	/// so the arrows keep their width as the box stretches.
	/// </summary>
	public float momentumArrowTextureSize = 8.0f;
	/// <summary>
	/// Line emission rate at full momentum; updateMomentumParticleEffects scales it, the sparkle
	/// rate and the lifetime by the momentum box scale.
	/// </summary>
	public float momentumLineBaseEmission = 0.5f;
	public float momentumSparkleBaseEmission = 5.0f;
	public float momentumEffectsBaseLifetime = 0.5f;


	[Header("Round Counter")]
	public Text roundCounter;

	public Text pauseButtonText;
	public Text fastForwardButtonText;

	public ParticleSystem HitEffect;
	public ParticleSystem TowerDestroyed;
	public ParticleSystem BaseDestroyed;

	public Animator playerWonSplash;
	public Animator playerLostSplash;
	/// <summary>
	/// Set by the first tower destruction this panel handles, so the towers tutorial is checked
	/// only once.
	/// </summary>
	bool haveDestroyedTower;

	[Header("Animation")]
	public SimpleAnimator panelElementMoveIn;

	public GameObject winButton;
	public GameObject loseButton;

	public SVGImage timeIcon;
	public SVGAsset pause;
	public SVGAsset fastforward;

	[Serializable]
	public class TeamBarElements{
		public RectTransform momentumBox;
		public RectTransform momentumArrows;
		public RectTransform tower1;
		public RectTransform tower2;
		public RectTransform baseTower;
		public RawImage momentumArrowGraphics;
		public Image barFill;
		public Text teamName;

		/// <summary>
		/// Indexed by champion slot; UpdateTravelPositions reads slots 0 to 4.
		/// </summary>
		public RectTransform[] travelMarkers;
		[NonSerialized]
		internal Coroutine[] markerCoroutines = new Coroutine[5];

		public ParticleSystem momentumGlowLines;
		public ParticleSystem momentumGlowSparkles;

	}

	/// <summary>
	/// Sets the counter to round 1 before subscribing, so the label is right before the first round
	/// notification arrives.
	/// </summary>
	public void panelWillMoveIn () {
		NotificationServer.instance.addObserver (gameObject, "DominanceChange", DominanceChange);
		NotificationServer.instance.addObserver (gameObject, "UpdateChampionTravelPositionsNotification", UpdateTravelPositions);
		NotificationServer.instance.addObserver (gameObject, "EndOfTournament", EndOfTournamentSplash);

		UpdateRoundCounter(1);
		NotificationServer.instance.addObserver(gameObject, "NewTournamentRound", UpdateRoundCounter);

		RoomTransition.instance.SwitchToTournament ();
		AnimationHelper.playAfterDelay (this, 0.1f, playMusicLoop);
		// If the match can't start, the method returns after the observers are added and the room
		// is switched, and the match UI is not set up.
		if (!TournamentController.instance.startNextTournament ()) {
			MDebug.LogError ("Could not start tournament match :(");
			return;
		}
		MatchSetup (TournamentMatch.current);		
		TimeController.instance.gamePaused = true;

		playerWonSplash.StopPlayback();
		playerLostSplash.StopPlayback();
		playerWonSplash.gameObject.SetActive(false);
		playerLostSplash.gameObject.SetActive(false);

        // The win and lose buttons show only when running inside the editor.
        winButton.SetActive (Application.isEditor);
        loseButton.SetActive (Application.isEditor);

		timeIcon.gameObject.SetActive (false);

		panelElementMoveIn.moveToFront();

	}

	/// <summary>
	/// Plays forward the move-in animation that panelWillMoveIn brought to the front.
	/// </summary>
	public void panelDidMoveIn () {
		panelElementMoveIn.goForward();
	}

	public void panelWillReShow () {
		SoundController.instance.setMusicMixToStandard();
	}

	/// <summary>
	/// Mirrors the subscriptions made in panelWillMoveIn; a panel moved out stops reacting to match
	/// notifications.
	/// </summary>
	public void panelWillMoveOut () {
		NotificationServer.instance.removeObserver (gameObject, "DominanceChange");
		NotificationServer.instance.removeObserver (gameObject, "UpdateChampionTravelPositionsNotification");
		NotificationServer.instance.removeObserver (gameObject, "NewTournamentRound");
		NotificationServer.instance.removeObserver (gameObject, "EndOfTournament");
        NotificationServer.instance.removeObserver(this.gameObject, "ActivateSkillShotTimer");
    }

    /// <summary>
    /// Does nothing outside debug builds. Otherwise it restores normal time scale, picks a win or
    /// loss with even odds, clears the controller's match and opens the post-game panel with the
    /// result as a string plus the current match.
    /// </summary>
    public void hitContinue() { //temporary debug to get past menu
        if (Debug.isDebugBuild) {
            Time.timeScale = 1.0f;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            bool didWin = false;
            if (UnityEngine.Random.value <= 0.5f) {
                didWin = true;
            } else {
                didWin = false;
            }
            dict["win"] = didWin.ToString();
            dict["match"] = TournamentMatch.current;
            TournamentController.instance.match = null;
            MenuController.showUI("tournamentPostGamePanel", dict);
        }
    }

    void MatchSetup (TournamentMatch match) {
        playerBar.teamName.text = match.playerTeam.teamName.ToUpper ();
        opponentBar.teamName.text = match.cpuTeam.teamName.ToUpper ();

        playerStats.Setup (match.playerTeam);
        opponentStats.Setup (match.cpuTeam);
        // Ordered left to right across the bar, from the player's base to the opponent's base;
        // entry i is bound to match.towers[i], so the match's tower list must follow this order
        // and hold at least six towers.
        RectTransform[] towerImages = new RectTransform[] {
            playerBar.baseTower, 
            playerBar.tower2, 
            playerBar.tower1, 
            opponentBar.tower1,
            opponentBar.tower2, 
            opponentBar.baseTower 
        };

        for (int i = 0; i < towerImages.Length; i++) {
            SetupTower (match.towers[i], towerImages[i]);
        }
		TournamentTeamWorldUI.playerInstance.Setup (match.playerTeam);
		TournamentTeamWorldUI.cpuInstance.Setup (match.cpuTeam);

        // Markers start hidden at their own side's end of the dominance bar: half the bar width
        // left of centre for the player, half right for the opponent.
        foreach (var marker in playerBar.travelMarkers) {
			marker.gameObject.SetActive (false);
			marker.anchoredPosition = new Vector2 (-dominanceBar.rect.width * 0.5f, marker.anchoredPosition.y);
		}

		foreach (var marker in opponentBar.travelMarkers) {
			marker.gameObject.SetActive (false);
			marker.anchoredPosition = new Vector2 (dominanceBar.rect.width * 0.5f, marker.anchoredPosition.y);
		}

		// Momentum boxes collapse to zero width and both fills start at half, which matches
		// dominance 0; DominanceChange animates from these values.
		playerBar.momentumBox.localScale = new Vector2 (0, 1);
		opponentBar.momentumBox.localScale = new Vector2 (0, 1);
		playerBar.barFill.fillAmount = 0.5f;
		opponentBar.barFill.fillAmount = 0.5f;
		lineOfBattle.anchoredPosition = new Vector2 (0, lineOfBattle.anchoredPosition.y);

		playerBar.momentumGlowLines.gameObject.SetActive(false);
		playerBar.momentumGlowSparkles.gameObject.SetActive(false);
		opponentBar.momentumGlowLines.gameObject.SetActive(false);
		opponentBar.momentumGlowSparkles.gameObject.SetActive(false);


		resetTimeButtons();

    }

	/// <summary>
	/// The note is formatted as given, so a note of 3 shows the localized round label followed by
	/// 3.
	/// </summary>
	void UpdateRoundCounter(object note){
		roundCounter.text = string.Format ("{0} {1}", LocalizationController.stringForKey("label_round"), note);
	}

    /// <summary>
    /// Resets the graphic to full height and subscribes two handlers to the tower's events; both
    /// return at once while this panel is inactive in the hierarchy.
    /// </summary>
    void SetupTower (TournamentMatch.Tower tower, RectTransform towerImage) {
        towerImage.localScale = Vector3.one;

        tower.onHPChange += (float damage, float hp) => {
            if (!gameObject.activeInHierarchy) {
                return;
            }

            HitEffect.gameObject.transform.position = towerImage.transform.position;
            HitEffect.Play();

            // The flash sets the colour 65% of the way from white to the tower's colour, then
            // eases back to the colour read at this hit over 0.65 s.
            var towerSVG = towerImage.GetComponent<SVGImage>();
            if (towerSVG != null) {
                var towerColor = towerSVG.color;
                var whiteColor = Color.Lerp(Color.white, towerColor, 0.65f);
                AnimationHelper.lerpMe(this, 0.65f, (lerpValue) => {
                    towerSVG.color = Color.Lerp(whiteColor, towerColor, lerpValue);
                });
            }

            // Shrinks the graphic's height from the pre-hit HP fraction to the new one; with
            // totalHP 100, hp 60 and damage 10 it animates from 0.7 to 0.6.
            AnimationHelper.lerpMe (this, 0.65f, (lerpValue) => {
                float newHPValue = Mathf.Lerp((hp + damage) / tower.totalHP, hp / tower.totalHP, lerpValue);
                towerImage.localScale = new Vector3 (1, newHPValue, 1);
            });
        };

        tower.onDestroy += () => {
            if (!gameObject.activeInHierarchy) {
                return;
            }

            // Bases and towers use separate destruction effects, each moved onto the destroyed
            // graphic before playing.
            if (tower.isBase) {
                BaseDestroyed.gameObject.transform.position = towerImage.transform.position;
                BaseDestroyed.Play();

            } else {
                TowerDestroyed.gameObject.transform.position = towerImage.transform.position;
                TowerDestroyed.Play();
            }
            TournamentMatch.current.playTournamentStingSound(!tower.isPlayerTower, false, tower.isBase);
            // Height zero hides the tower graphic without deactivating it.
            towerImage.localScale = new Vector3 (1, 0, 1);

            NotificationServer.instance.postNotification ("ShoutcastMessage", string.Format ("{0} was destroyed!", tower.name));
            NotificationServer.instance.postNotification ("TowerDestroyed");

            // Only the first destruction checks the tutorial. If the stored flag is unset, the
            // match is held with narrativePause until the narrative's callback clears it (when a
            // match still exists) and saves the flag.
            if (!haveDestroyedTower) {
                haveDestroyedTower = true;

                bool hasSeenTute = GameStateController.playerBoolForKey("hasShownTournTute_01", false);
                if (!hasSeenTute) {
                    TournamentMatch.current.narrativePause = true;
                    TutorialNarrativeController.instance.kickOffNarrativeInTime(0f,
                                                                                                "tute_tournament_prep",
                                                                                                "tute_tournament_prep3_towers",
                                                                                                () => {
                                                                                                    if (TournamentMatch.current != null) {
                                                                                                        TournamentMatch.current.narrativePause = false;
                                                                                                    }
                                                                                                    GameStateController.setPlayerBoolForKey("hasShownTournTute_01", true);
                                                                                                },
                                                                                                true );
                }
            }
        };
    }

    /// <summary>
    /// Expects a Dictionary&lt;string,float&gt; with "momentum" and "dominance" keys. Momentum
    /// becomes a signed arrow count, rounded away from zero per 10 units: 25 gives 3, 12 gives 2,
    /// -25 gives -3. Positive counts grow the player's arrows and negative counts the opponent's,
    /// each capped at 3 and mapped to a scale of count/3.
    /// </summary>
    void DominanceChange (object noteObject) {
		Dictionary<string,float> dict = (Dictionary<string, float>)noteObject;
		float momentum = dict["momentum"];
		int arrows = momentum < 0 ? Mathf.FloorToInt (momentum * 0.1f) : Mathf.CeilToInt (momentum * 0.1f);

		// Every animation starts from the values on screen now, not from the last target.
		float baseLineOfBattlePosition = lineOfBattle.anchoredPosition.x;
		float basePlayerFill = playerBar.barFill.fillAmount;
		float basePlayerArrowsScale = playerBar.momentumBox.localScale.x;

		float baseOpponentFill = opponentBar.barFill.fillAmount;
		float baseOpponentArrowsScale = opponentBar.momentumBox.localScale.x;

		// Dominance is read as -100 to 100, with 100 reaching half the bar width: dominance 40 on
		// a 600-wide bar puts the line at 120. The fills use the unclamped value: dominance 40
		// gives the player 0.7 and the opponent 0.3.
		float targetLineOfBattlePosition = Mathf.Clamp (dict["dominance"],-100,100) * dominanceBar.rect.width * 0.005f;
		float targetPlayerFill = dict["dominance"] * 0.005f + 0.5f;
		float targetPlayerArrowsScale = Mathf.Clamp (arrows, 0, 3) / 3f;

		float targetOpponentFill = 1f - targetPlayerFill;
		float targetOpponentArrowsScale = Mathf.Clamp (-arrows, 0, 3) / 3f;

		float playerLerpedScale = 0;
		float opponentLerpedScale = 0;

		AnimationHelper.lerpMe (this, battleLineMotionDuration, AnimationHelper.instance.curveWithType(AnimationCurveType.Expo_easeInOut), 
			(float alpha) => {
				lineOfBattle.anchoredPosition = new Vector2 (Mathf.Lerp(baseLineOfBattlePosition,targetLineOfBattlePosition,alpha), 0);
				playerBar.barFill.fillAmount = Mathf.Lerp (basePlayerFill,targetPlayerFill,alpha);
				opponentBar.barFill.fillAmount = Mathf.Lerp (baseOpponentFill, targetOpponentFill, alpha);

			//Player Momentum Arrow
				playerLerpedScale = Mathf.Lerp (basePlayerArrowsScale, targetPlayerArrowsScale, alpha);
				playerBar.momentumBox.localScale = new Vector2 (playerLerpedScale, 1);
				// Texture repeats and scroll speed both follow the lerped scale; the player side
				// scrolls at -90 times the scale and the opponent at +90.
				playerBar.momentumArrowGraphics.material.mainTextureScale = new Vector2 (momentumArrowTextureSize * playerLerpedScale, 1);
				playerBar.momentumArrowGraphics.material.SetVector("_UVAnimSpeed", new Vector2 (-90 * playerLerpedScale, 0));
				updateMomentumParticleEffects(playerBar.momentumGlowLines, playerLerpedScale, momentumLineBaseEmission, momentumEffectsBaseLifetime);
				updateMomentumParticleEffects(playerBar.momentumGlowSparkles, playerLerpedScale, momentumSparkleBaseEmission, momentumEffectsBaseLifetime);


			//Opponent Momentum Arrows
				opponentLerpedScale = Mathf.Lerp (baseOpponentArrowsScale, targetOpponentArrowsScale, alpha);
				opponentBar.momentumBox.localScale = new Vector2 (opponentLerpedScale, 1);
				opponentBar.momentumArrowGraphics.material.mainTextureScale = new Vector2 (momentumArrowTextureSize * opponentLerpedScale, 1);
				opponentBar.momentumArrowGraphics.material.SetVector("_UVAnimSpeed", new Vector2 (90 * opponentLerpedScale, 0));
				updateMomentumParticleEffects(opponentBar.momentumGlowLines, opponentLerpedScale, momentumLineBaseEmission, momentumEffectsBaseLifetime);
				updateMomentumParticleEffects(opponentBar.momentumGlowSparkles, opponentLerpedScale, momentumSparkleBaseEmission, momentumEffectsBaseLifetime);

				
			});
	}

	/// <summary>
	/// Scales emission and lifetime by rate, the box scale from 0 to 1. Rate 2/3 with base emission
	/// 5 and lifetime 0.5 gives 3.33 particles per second and lifetimes of 0.33 to 0.83 s. At rate
	/// 0 the system's object is deactivated.
	/// </summary>
	void updateMomentumParticleEffects(ParticleSystem theSystem, float rate, float baseEmission, float baseLifeTime){
		var emissionModule = theSystem.emission;
		emissionModule.rateOverTime = new ParticleSystem.MinMaxCurve (rate * baseEmission); 

		var mainModule = theSystem.main;
		mainModule.startLifetime = new ParticleSystem.MinMaxCurve (rate * baseLifeTime, rate * baseLifeTime + 0.5f); 

		if(rate > 0){
			theSystem.gameObject.SetActive(true);
		}else{
			theSystem.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Notification handler that refreshes both teams from the current match.
	/// </summary>
	void UpdateTravelPositions () {
		UpdateTravelPositions (TournamentMatch.current.playerTeam, playerBar, true);
		UpdateTravelPositions (TournamentMatch.current.cpuTeam, opponentBar, false);
	}

	/// <summary>
	/// Walks five slots, so the team needs at least five champions and the bar five markers. Any
	/// running animation on a slot is stopped first so two lerps never pull one marker.
	/// </summary>
	void UpdateTravelPositions (MatchTeam team, TeamBarElements bar, bool isPlayer) {
		for (int i = 0; i < 5; i++) {
			var champ = team.champions [i];
			var travelMarker = bar.travelMarkers [i];
			// The completion callbacks capture idx, a copy made on each iteration; capturing i
			// would see the loop's final value when they run.
			var idx = i;
			Vector3 popScale = new Vector3 (1.35f, 1.35f, 1);

			if (bar.markerCoroutines [i] != null) {
				StopCoroutine (bar.markerCoroutines [i]);
			}

			// Dead champions pop: the marker shrinks from 1.35 scale to zero over 0.15 s, then
			// hides.
			if (champ.championState == ChampionState.dead) {
				bar.markerCoroutines [i] = AnimationHelper.lerpMe (this, 0.15f, AnimationHelper.instance.curveWithType(AnimationCurveType.Expo_easeInOut), (lerpValue) => {
					travelMarker.localScale = Vector3.Lerp (popScale, Vector3.zero, lerpValue);
				}, () => {
					travelMarker.gameObject.SetActive (false);
					bar.markerCoroutines [idx] = null;
				});
			} else if (champ.travelPosition.HasValue) {
                // A hidden marker reappears at normal scale at its own team's end, then slides to
                // the travel position, where 100 means half the bar width, as with dominance.
                if (!travelMarker.gameObject.activeSelf) {
					travelMarker.gameObject.SetActive (true);
					travelMarker.localScale = Vector3.one;
					travelMarker.anchoredPosition = new Vector2(dominanceBar.rect.width * ((team == TournamentMatch.current.playerTeam) ? -0.5f : 0.5f), travelMarker.anchoredPosition.y);
				} 
				var targetPos = new Vector2 (champ.travelPosition.Value * dominanceBar.rect.width * 0.005f, travelMarker.anchoredPosition.y);
				var basePos = travelMarker.anchoredPosition;
				bar.markerCoroutines [i] = AnimationHelper.lerpMe (this, battleLineMotionDuration, AnimationHelper.instance.curveWithType(AnimationCurveType.Expo_easeInOut),
					(lerpValue) => {
						travelMarker.anchoredPosition = Vector2.Lerp (basePos, targetPos, lerpValue);
					},
					() => {
						bar.markerCoroutines [idx] = null;
					});
			} else {

				// Champions with no travel position gather behind the line of battle. They are
				// offset by the marker width times a random 0.5 to 1.5, to the left for the player
				// and to the right for the opponent; width 20 with factor 1.2 at dominance 0 puts
				// a player marker at -24.
				var basePos = travelMarker.anchoredPosition;
				var width = isPlayer ? travelMarker.sizeDelta.x : -travelMarker.sizeDelta.x;
				width *= UnityEngine.Random.Range (0.5f, 1.5f);
				var targetPos = new Vector2 (TournamentMatch.current.dominance * dominanceBar.rect.width * 0.005f - width, travelMarker.anchoredPosition.y);

				bar.markerCoroutines [i] = AnimationHelper.lerpMe (this, battleLineMotionDuration, AnimationHelper.instance.curveWithType(AnimationCurveType.Expo_easeInOut),
					(t) => {
						travelMarker.anchoredPosition = Vector2.Lerp (basePos, targetPos, t);
					}, () => {
						bar.markerCoroutines [idx] = null;
				});
			}
		}
	}
		
	/// <summary>
	/// Turns fast-forward off through FastForward first, so only one mode is on. The time icon then
	/// shows the pause graphic while paused and hides otherwise.
	/// </summary>
	public void Pause(){
		if (TournamentMatch.current != null) {
			if (TournamentMatch.current.fastForward) {
				FastForward ();
			}
			TournamentMatch.current.isPausedByPlayer = !TournamentMatch.current.isPausedByPlayer;

            if (TournamentMatch.current.isPausedByPlayer) {
                timeIcon.gameObject.SetActive (true);
                pauseButtonText.text = LocalizationController.stringForKey ("label_unpause");
                timeIcon.vectorGraphics = pause;
            }
            else {
                pauseButtonText.text = LocalizationController.stringForKey ("label_pause");
                timeIcon.gameObject.SetActive (false);
            }
		}

	} 

	/// <summary>
	/// Mirrors Pause: unpauses through Pause first, then toggles and shows the fast-forward graphic
	/// while it is on.
	/// </summary>
	public void FastForward(){
		if (TournamentMatch.current != null) {
			if (TournamentMatch.current.isPausedByPlayer) {
				Pause ();
			}

			TournamentMatch.current.fastForward = !TournamentMatch.current.fastForward;

            if (TournamentMatch.current.fastForward) {
                fastForwardButtonText.text  = LocalizationController.stringForKey("label_normalspeed");
                timeIcon.gameObject.SetActive (true);
                timeIcon.vectorGraphics = fastforward;
            }
            else {
                fastForwardButtonText.text  = LocalizationController.stringForKey("label_fastforward");
                timeIcon.gameObject.SetActive (false);
            }
		}
	}

	/// <summary>
	/// Returns both labels to their off state; MatchSetup calls it for each new match.
	/// </summary>
	void resetTimeButtons(){
		pauseButtonText.text = LocalizationController.stringForKey("label_pause");
		fastForwardButtonText.text  = LocalizationController.stringForKey("label_fastforward");
	}

	public void hitDebugWin () {
	}

	public void hitDebugLose () {
	}

	/// <summary>
	/// The note must be a bool telling whether the player won. Music is requested at once, and the
	/// splash is activated 1.5 s later, with the delay running on AnimationHelper.instance rather
	/// than on this panel.
	/// </summary>
	void EndOfTournamentSplash(object note){
		bool won = (bool)note;
		if (won) {
			NotificationServer.instance.postNotification ("PlaySoundKeyNotification", "MUSIC_tournament_won");
		} else {
			NotificationServer.instance.postNotification ("PlaySoundKeyNotification", "MUSIC_tournament_lost");
		}
		AnimationHelper.playAfterDelay (AnimationHelper.instance, 1.5f, () => {
			if (won) { 
				playerWonSplash.gameObject.SetActive (true);
			} else {
				playerLostSplash.gameObject.SetActive (true);
			}
		});
	}

	/// <summary>
	/// Runs 0.1 s after move-in; the loop plays only when a match exists, but the music mix is
	/// reset either way.
	/// </summary>
	void playMusicLoop(){
		if (TournamentMatch.current != null) {
			TournamentMatch.current.playTournamentMusicLoop ();
		}
		SoundController.instance.setMusicMixToStandard();
	}
}
