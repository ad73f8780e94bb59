/*
 * Debug overlay showing the build number and, once a second, the frame count and worst-frame rate,
 * measured with unscaled time. init either reveals and starts it or deactivates it. Update does
 * nothing until init(true) has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestBuildInfo : SingletonMono<TestBuildInfo>
{
  public Text buildNumberText;

  public Text lowestFrameRateText;

  public Text avgFrameRateText;

  private int currSecond;

  private List<float> recentFrameTimes = new List<float>();

  private bool initialised = false;

  public void init(bool show)
  {
    if ( show )
    {
      buildNumberText.text = "Build " + EnvironmentController.stringForKey("buildNumber");

      GetComponent<CanvasGroup>().alpha = 1f;

      initialised = true;
    }
    else
      gameObject.SetActive(false);


  }

  void Update()
  {
    if ( !initialised ) return;

    // Collects each frame's duration until the whole-second counter advances. The number of frames
    // collected in that span is the displayed frame rate.
    recentFrameTimes.Add(Time.unscaledDeltaTime);
    int currSeconds = (int)Time.unscaledTime;
    if (currSeconds > currSecond)
    {
      currSecond = currSeconds;
      avgFrameRateText.text = recentFrameTimes.Count + " fps";
      float worst = 0;
      for (int i = 0; i < recentFrameTimes.Count; i++)
      {
        if (recentFrameTimes[i] > worst) { worst = recentFrameTimes[i]; }
      }
      // The slowest frame gives the lowest rate. For example, a worst frame of 0.033 s shows 30
      // fps.
      lowestFrameRateText.text = (int)(1 / worst) + " fps";
      recentFrameTimes.Clear();
    }
  }
}
