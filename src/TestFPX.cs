using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Shows the frame rate on screen and logs a sample every 0.2 seconds for SetQuality.
/// </summary>
public class TestFPX : MonoBehaviour
{
    [Header("OnGUI for frame rate---")]
    public Color textColor = Color.white;

    public int guiFontSize = 50;

    string label = string.Empty;

    GUIStyle style = new GUIStyle();

    float fps;

    List<int> fpsSamples = new List<int>();

    public static int index = 3;

    void Awake()
    {
        Application.targetFrameRate = 60;
    }

    IEnumerator Start()
    {
        while (true)
        {
            // Instant rate from the last frame; for example a deltaTime of 0.02 shows 50.00.
            fps = 1 / Time.deltaTime;
            label = string.Format("{0:N2}", fps);
            yield return new WaitForSeconds(0.2f);
            fpsSamples.Add((int)fps);
        }
    }

    void OnGUI()
    {
        style.fontSize = guiFontSize;
        style.normal.textColor = textColor;
        GUI.Label(new Rect(300, 200, 500, 300), label, style);
    }

    public void SetQuality()
    {
        int slowSamples = 0;//帧数低于45的次数
        for (int i = 0; i < fpsSamples.Count; i++)
        {
            if (fpsSamples[i] < 45)
            {
                slowSamples++;
            }
        }
        // More than 30 samples under 45 fps, about 6 seconds in total, lowers the shared quality
        // index by one and never below 1. The samples are then cleared, so the next step down
        // needs new slow ones.
        if (slowSamples > 30)
        {
            if (index > 1)
            {
                index--;
            }
            SetPlayerQuality(index);
            fpsSamples.Clear();
        }
    }

    public void SetPlayerQuality(int index)
    {
        QualitySettings.SetQualityLevel(index, true);
    }
}
