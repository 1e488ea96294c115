/*
 * Drives a bar-style progress display: a left circle for the current level, a right circle for the
 * next, and a Slider between them. _Start must run before PopLevel or ShowLevelComplete, because
 * it builds their animation array from the two circle images. The state methods then swap grays
 * and toggle the parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressController_Old : MonoBehaviour
{
  [SerializeField] private Image[] leftRightImages;
  [SerializeField] private Text[] leftRightTexts;
  [SerializeField] private Image sliderFillImage;
  [SerializeField] private Slider slider;
  [SerializeField] private GameObject[] progressParts;
  [SerializeField] private Image sliderBackgroundImage;

  [SerializeField] private Color grayCircleGameColor;
  [SerializeField] private Color grayCircleAfterMenuColor;
  [SerializeField] private Color grayBarGameColor;
  [SerializeField] private Color grayBarAfterMenuColor;

  private Animation[] levelPopAnims;

  public void _Start(int currentLevel, Color color)
  {
    ToAfterMenu();
    SetProgressBarEnabled(false);
    SetProgressLevel(currentLevel, color);
    // Index 0 is the left circle and 1 the right one.
    levelPopAnims = new Animation[2];
    levelPopAnims[0] = leftRightImages[0].gameObject.GetComponent<Animation>();
    levelPopAnims[1] = leftRightImages[1].gameObject.GetComponent<Animation>();
  }

  public void ToStart(bool animateSlider, int currentLevel, Color color)
  {
    leftRightImages[1].color = grayCircleGameColor;

    sliderBackgroundImage.color = grayBarGameColor;

    SetProgressBarEnabled(true);
    // With animateSlider the labels stay and the slider eases to 0; otherwise the labels are
    // updated and the slider jumps straight to 0.
    if (animateSlider)
    {
      StartCoroutine(ResetSlider());
    }
    else
    {
      SetProgressLevel(currentLevel, color);
      slider.value = 0f;
    }
  }

  public void ToGame()
  {
    leftRightImages[1].color = grayCircleGameColor;

    sliderBackgroundImage.color = grayBarGameColor;

    SetProgressBarEnabled(true);
  }

  public void PopLevel(int index)
  {
    levelPopAnims[index].Play("level-pop", PlayMode.StopAll);
  }

  public void ToAfterMenu()
  {

    leftRightImages[1].color = grayCircleAfterMenuColor;

    sliderBackgroundImage.color = grayBarAfterMenuColor;
  }

  public void SetProgressPerc(float perc)
  {
    // Truncates to whole slider units, so maxValue 10 and perc 0.57 give 5.
    int wholeStep = (int)(slider.maxValue * perc);
    slider.value = wholeStep;
  }

  public void ShowLevelComplete(Color nextLevelColor)
  {
    // The right circle takes the next level's color before it pops.
    leftRightImages[1].color = nextLevelColor;
    Debug.Log("pop right");
    levelPopAnims[1].Play("level-pop-right", PlayMode.StopAll);
  }

  private void SetProgressBarEnabled(bool value)
  {
    leftRightImages[0].gameObject.SetActive(value);
    leftRightImages[1].gameObject.SetActive(value);
    progressParts[0].SetActive(value);
    progressParts[1].SetActive(value);
  }

  private void SetProgressLevel(int level, Color color)
  {
    leftRightTexts[0].text = string.Empty + level;
    // The right label is one higher, so level 7 shows 7 and 8.
    leftRightTexts[1].text = string.Empty + (level + 1);
    leftRightImages[0].color = color;
    sliderFillImage.color = color;
  }

  /// <summary>
  /// Eases the slider to 0 over 0.25 s with the COS curve and ends at exactly 0.
  /// </summary>
  private System.Collections.IEnumerator ResetSlider()
  {
    float start = slider.value;
    float stop = 0f;

    float time = 0f;
    float dur = .25f;
    while (time < dur)
    {
      time += Time.deltaTime;
      float perc = Tools.Juice(time / dur, Tools.Flavor.COS);
      float val = Mathf.Lerp(start, stop, perc);
      slider.value = val;
      yield return new WaitForEndOfFrame();
    }

    slider.value = 0f;
  }
}
