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

    float count;

    List<int> countlist = new List<int>();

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
            count = 1 / Time.deltaTime;
            label = string.Format("{0:N2}", count);
            yield return new WaitForSeconds(0.2f);
            countlist.Add((int)count);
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
        int num = 0;//帧数低于45的次数
        for (int i = 0; i < countlist.Count; i++)
        {
            if (countlist[i] < 45)
            {
                num++;
            }
        }
        // More than 30 samples under 45 fps, about 6 seconds in total, lowers the shared quality
        // index by one and never below 1. The samples are then cleared, so the next step down
        // needs new slow ones.
        if (num > 30)
        {
            if (index > 1)
            {
                index--;
            }
            SetPlayerQuality(index);
            countlist.Clear();
        }
    }

    public void SetPlayerQuality(int index)
    {
        QualitySettings.SetQualityLevel(index, true);
    }
}
