/*
 * Video settings, covering resolution, fullscreen, antialiasing and vSync. It has static helpers
 * that apply saved prefs at boot and cap the first-boot resolution, plus a panel that edits the
 * settings. panelWillMoveIn builds the buttons once, filters the usable resolutions, and records
 * baselines. The change methods update the displayed values, and UpdateApplyButtonState enables
 * Apply only when something differs from the saved prefs or baselines. Apply pushes the values to
 * Screen and QualitySettings, saves antialiasing and vSync to PlayerPrefs, and resets the
 * baselines.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class VideoOptionsPanel : PanelBuilder
{
  public const string ANTIALIASING_PREFS_KEY = "Antialiasing";
  public const string VSYNC_PREFS_KEY = "vSync";
  public const string RES_WAS_SET = "resWasSet";

  /// <summary>
  /// Index into antialiasingValues. With no saved pref, it finds the index of the current
  /// QualitySettings level and saves it; for example, 4x gives index 2. If the level isn't in the
  /// table, it falls back to 3, which is 8x, without saving.
  /// </summary>
  public static int savedAntialiasingIndex
  {
    get
    {
      if (!PlayerPrefs.HasKey(ANTIALIASING_PREFS_KEY))
      {
        for (int i = 0; i < antialiasingValues.Length; i++)
        {
          if (antialiasingValues[i] == QualitySettings.antiAliasing)
          {
            PlayerPrefs.SetInt(ANTIALIASING_PREFS_KEY, i);
            return i;
          }
        }
      }

      return PlayerPrefs.GetInt(ANTIALIASING_PREFS_KEY, 3);
    }

    set
    {
      PlayerPrefs.SetInt(ANTIALIASING_PREFS_KEY, Mathf.Clamp(value, 0, 3));
    }
  }

  public static bool savedVSyncSetting
  {
    get
    {
      // With no saved pref, the default is the current vSyncCount clamped to 0..1, so a count of 2
      // reads as on.
      return PlayerPrefs.GetInt(VSYNC_PREFS_KEY, Mathf.Clamp(QualitySettings.vSyncCount, 0, 1)) == 1;
    }
    set
    {
      PlayerPrefs.SetInt(VSYNC_PREFS_KEY, value ? 1 : 0);
    }
  }

  public static void BootApplyVideoPrefs()
  {
    Debug.Log("Applying video prefs at boot");
    RuntimePlatform[] guiableRuntimePlatforms = new RuntimePlatform[]{
            RuntimePlatform.OSXPlayer,
            RuntimePlatform.WindowsPlayer,
            RuntimePlatform.LinuxPlayer
        };

    // The resolution cap runs only while RES_WAS_SET is 0.
    if (PlayerPrefs.GetInt(RES_WAS_SET, 0) == 0) {
      VideoOptionsPanel.LimitFirstBootResolution();
    }

    // Antialiasing and vSync are applied only on the three desktop players. Other platforms keep
    // their QualitySettings.
    for (int i = 0; i < guiableRuntimePlatforms.Length; i++) {
      if (Application.platform == guiableRuntimePlatforms[i]) {
        // actually set the anti aliasing
        QualitySettings.antiAliasing = antialiasingValues[savedAntialiasingIndex];
        QualitySettings.vSyncCount = savedVSyncSetting ? 1 : 0;
        return;
      }
    }
  }

  // Take the resolutions up to the current one that share its aspect ratio
  // if the current one is above 6000000 pixels, set down to the largest one at or below 6000000
  public static void LimitFirstBootResolution() {
    Debug.Log("Setting first boot resolution...");
    // Marked done before any early return, so the cap is attempted on the first boot only.
    PlayerPrefs.SetInt(RES_WAS_SET, 1);

    int resIdx = 0;

    Resolution[] resolutions = Screen.resolutions;
    List<Resolution> validResolutions = new List<Resolution>();
    Resolution currentRes = Screen.currentResolution;
    
    float initialRatio = (float)Screen.currentResolution.width / Screen.currentResolution.height;

    for (int i = 0; i < resolutions.Length; i++) {
      float resWidth = resolutions[i].width;
      float resHeight = resolutions[i].height;
      // Keeps modes taller than 600 px, no larger than the current mode, and within 0.05 of its
      // aspect ratio. For example, with a current mode of 2560x1440 (about 1.778), 1920x1080 is
      // kept and 1280x1024 (1.25) is dropped.
      if (resHeight > 600 && resWidth <= currentRes.width && resHeight <= currentRes.height && Mathf.Abs(resWidth / resHeight - initialRatio) < 0.05f) {
        validResolutions.Add(resolutions[i]);
      }
    }
    if (validResolutions.Count == 0) {
      return;
    }

    Debug.Log("valid resolutions: " + string.Join("\n", validResolutions.Select(res => res.width + " * " + res.height + " @ " + res.refreshRate).ToArray()));
    resIdx = 0;
    while (resIdx < validResolutions.Count && validResolutions[resIdx].width != Screen.width && validResolutions[resIdx].height != Screen.height) {
      resIdx++;
    }

    // Without a match for the current screen, nothing is changed.
    if (resIdx == validResolutions.Count) {
      // current resolution not found
      return;
    }

    // enforce a maximum
    if (validResolutions[resIdx].width * validResolutions[resIdx].height > 6000000) {
      if (validResolutions.Any(res => res.width * res.height <= 6000000)) {
        Resolution highestRes = validResolutions.Where(res => res.width * res.height <= 6000000).MaxBy(
          res => res.width * res.height
        );
        Screen.SetResolution(highestRes.width, highestRes.height, Screen.fullScreen);
        Debug.Log("setting res to: " + highestRes.width + " * " + highestRes.height + " @ " + highestRes.refreshRate);
      } else {
        // leave it at the current resolution since there are no resolutions below our max
      }
    }
  }

  private bool hasSetupButtons;

  [Header("Settings Texts")]
  [SerializeField] Text resolutionText;

  [SerializeField] Text antialiasingText;
  [SerializeField] Text fullscreenText;
  [SerializeField] Text vSyncText;


  [SerializeField] private Button applyButton;

  private int currResIndex;
  private int newAntialiasingIndex;
  private static int[] antialiasingValues = new int[4]{0, 2, 4, 8};
  private int initialResSetting;

  bool inSetup;
  bool initialFullscreenSetting;

  bool fullScreen;
  bool vSync;

  List<Resolution> resolutions = new List<Resolution>();

  public void panelWillMoveIn() {
    // The buttons are built only once. Each text field and the apply button are then found by
    // their button key.
    if (!hasSetupButtons) {
      createButtons();
      for (int i = 0; i < builtButtons.Count; i++) {
        ButtonKeyHolder keyHolder = builtButtons[i].GetComponent<ButtonKeyHolder>();
        if (keyHolder.buttonKey == "video_changeresolution")
        {
          resolutionText = builtButtons[i].GetComponentInChildren<Text>();
        } 
        else if (keyHolder.buttonKey == "toggle_fullscreen") 
        {
          fullscreenText = builtButtons[i].GetComponentInChildren<Text>();
        } 
        else if (keyHolder.buttonKey == "toggle_antialiasing") 
        {
          antialiasingText = builtButtons[i].GetComponentInChildren<Text>();
        }
        else if (keyHolder.buttonKey == "toggle_vsync") {
          vSyncText = builtButtons[i].GetComponentInChildren<Text>();
        } 
        else if (keyHolder.buttonKey == "videooptions_apply") {
          applyButton = builtButtons[i];
        }
      }
      hasSetupButtons = true;
    }
      // inSetup makes SetResolution and SetAntialiasing ignore calls, and keeps the toggles from
      // updating the apply button, while the values are initialized.
      inSetup = true;

      Resolution[] fullResolutions = Screen.resolutions;
      currResIndex = 0;
      Resolution currentRes = Screen.currentResolution;
      float initialRatio = (float)Screen.currentResolution.width / Screen.currentResolution.height;

      resolutions.Clear();
      for (int i = 0; i < fullResolutions.Length; i++) {
        float resWidth = fullResolutions[i].width;
        float resHeight = fullResolutions[i].height;
        // Same filter as LimitFirstBootResolution, rebuilt each time the panel opens.
        if (resHeight > 600 && resWidth <= currentRes.width && resHeight <= currentRes.height && Mathf.Abs(resWidth / resHeight - initialRatio) < 0.05f) {
          resolutions.Add(fullResolutions[i]);
        }
      }

      currResIndex = 0;
      while (currResIndex < resolutions.Count && resolutions[currResIndex].width != Screen.width && resolutions[currResIndex].height != Screen.height) {
        currResIndex++;
      }

      UpdateResDisplay();

    // SetFullscreen toggles its value, so the field is set to the opposite here and flipped back
    // by the call, which shows it. The same applies to vSync further down.
    fullScreen = !Screen.fullScreen;
    SetFullscreen();
    initialFullscreenSetting = Screen.fullScreen;

    // Baselines for the change check. They are taken after the list is rebuilt and the index
    // clamped.
    initialResSetting = currResIndex;

    newAntialiasingIndex = VideoOptionsPanel.savedAntialiasingIndex;
    UpdateAntialiasingDisplay();

    vSync = !VideoOptionsPanel.savedVSyncSetting;
    SetVsync();

      // Recomputed once all baselines are set, because earlier display updates ran before
      // initialResSetting was recorded.
      UpdateApplyButtonState();
      inSetup = false;

      MDebug.Log("Resolutions count: " + this.resolutions.Count);
  }

  # region Resolution Setting Methods

  /// <summary>
  /// Going forward past the last entry wraps to 0. Going back from 0 is clamped and stays at 0.
  /// </summary>
  public void ChangeResolution(bool next) {
    currResIndex += next ? 1 : -1;
    currResIndex = Mathf.Clamp(currResIndex, 0, resolutions.Count);

    if (currResIndex == resolutions.Count) {
      currResIndex = 0;
    }

    UpdateResDisplay();
  }

  public void SetResolution(float index) {
    if (inSetup) {
      return;
    }
    // Rounded to the nearest index and then clamped by UpdateResDisplay.
    currResIndex = Mathf.RoundToInt(index);
    UpdateResDisplay();
  }

  private void UpdateResDisplay() {
    if (resolutions.Count == 0) {
      MDebug.Log("[VIDEO OPTIONS] No resolutions found :( Can't update resolution setting");
      return;
    }
    // Keeps the index in 0..Count-1 so the text and Apply can index the list. An empty list
    // returns before this.
    currResIndex= Mathf.Clamp(currResIndex, 0, resolutions.Count - 1);
    resolutionText.text = resolutions[currResIndex].width + "*" + resolutions[currResIndex].height;

    UpdateApplyButtonState();
  }

  #endregion

# region Fullscreen Setting Methods

  public void SetFullscreen() 
  {
    fullScreen = !fullScreen;
    fullscreenText.text = fullScreen ? "ON" : "OFF";
    if (!inSetup) {
      UpdateApplyButtonState();
    }
  }

  # endregion

  #region Antialiasing Setting Methods

  public void ChangeAntialiasing(bool next) {
    newAntialiasingIndex += next ? 1 : -1;
    // Wraps forward from 8x (index 3) to off (index 0). Stepping back from 0 stays at 0.
    newAntialiasingIndex = Mathf.Clamp(newAntialiasingIndex, 0, antialiasingValues.Length);
    if (newAntialiasingIndex == antialiasingValues.Length) {
      newAntialiasingIndex = 0;
    }
    UpdateAntialiasingDisplay();
  }

  public void SetAntialiasing(float index) {
    if (inSetup) {
      return;
    }
    newAntialiasingIndex = Mathf.RoundToInt(index);
    UpdateAntialiasingDisplay();
  }

  private void UpdateAntialiasingDisplay() {
    int val = antialiasingValues[newAntialiasingIndex];
    antialiasingText.text = val == 0 ? "OFF" : val + "x";
    UpdateApplyButtonState();
  }

# endregion

#region Vsync Setting Methods

public void SetVsync() 
{
  vSync = !vSync;
  vSyncText.text = vSync ? "ON" : "OFF";
    if (!inSetup) {
      UpdateApplyButtonState();
    }
}

#endregion

  /// <summary>
  /// Antialiasing and vSync are compared with the saved prefs. Resolution and fullscreen are
  /// compared with the baselines from opening the panel or from the last Apply.
  /// </summary>
  void UpdateApplyButtonState() {
    bool someNewVideoPrefChanged = false;
    someNewVideoPrefChanged |= VideoOptionsPanel.savedAntialiasingIndex != newAntialiasingIndex;
    someNewVideoPrefChanged |= VideoOptionsPanel.savedVSyncSetting != vSync;

    someNewVideoPrefChanged |= currResIndex != initialResSetting;
    someNewVideoPrefChanged |= fullScreen != initialFullscreenSetting;

    applyButton.interactable = someNewVideoPrefChanged;
  }

  public void Apply() {
    MDebug.Log("New res index: " + currResIndex + "; resolutions length: " + resolutions.Count);
    // Reads resolutions[currResIndex], so the filtered list must hold at least one entry.
    Screen.SetResolution(resolutions[currResIndex].width, resolutions[currResIndex].height, fullScreen);

    QualitySettings.antiAliasing = antialiasingValues[newAntialiasingIndex];
    VideoOptionsPanel.savedAntialiasingIndex = newAntialiasingIndex;

    QualitySettings.vSyncCount = vSync ? 1 : 0;
    VideoOptionsPanel.savedVSyncSetting = vSync;

    // New baselines, so the final update turns the apply button off.
    initialFullscreenSetting = fullScreen;
    initialResSetting = currResIndex;
    UpdateApplyButtonState();
  }

}
