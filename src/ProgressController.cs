/*
 * Drives a radial level-progress widget: it shows the level number, fills a sector image with run
 * progress, tints text and fill with the level color and plays pop animations. _Start, ToStart,
 * ToGame, ToAfterMenu and Revive move it between states. They mostly swap the background gray and
 * toggle the whole GameObject and the button's interactability.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressController : MonoBehaviour
{
  [SerializeField] private Image progSectorImage;
  [SerializeField] private Image backgroundImage;
  [SerializeField] private Text levelText;
  [SerializeField] private Text newBestText;
  [SerializeField] private Animation levelPopAnim;

  [SerializeField] private Color grayCircleGameColor;
  [SerializeField] private Color grayCircleAfterMenuColor;

  public void _Start(int currentLevel, Color color)
  {
    ToAfterMenu();
    SetProgressBarEnabled(false);
    SetProgressLevel(currentLevel, color);
  }

  public void Revive()
  {
    backgroundImage.color = grayCircleGameColor;
  }

  /// <summary>
  /// With animateSlider the fill drops to 0 and a reset animation plays while the level label stays
  /// as it was; otherwise the label and color are updated first. The button accepts clicks here but
  /// not after ToGame.
  /// </summary>
  public void ToStart(bool animateSlider, int currentLevel, Color color)
  {
    backgroundImage.color = grayCircleGameColor;
    SetProgressBarEnabled(true);
    GetComponent<Button>().interactable = true;
    newBestText.gameObject.SetActive(false);
    newBestText.color = color;

    if (animateSlider)
    {
      progSectorImage.fillAmount = 0;
      levelPopAnim.Play("level-reset", PlayMode.StopAll);
    }
    else
    {
      SetProgressLevel(currentLevel, color);
      progSectorImage.fillAmount = 0;
    }
  }

  public void SetProgressColor(Color color)
  {
    levelText.color = color;
    newBestText.color = color;
    progSectorImage.color = color;

  }

  public void ToGame()
  {

    backgroundImage.color = grayCircleGameColor;
    SetProgressBarEnabled(true);
    GetComponent<Button>().interactable = false;
  }

  public void Hide()
  {
    SetProgressBarEnabled(false);
  }

  public void Show()
  {
    SetProgressBarEnabled(true);
  }

  /// <summary>
  /// index is not used; the same radial pop always plays.
  /// </summary>
  public void PopLevel(int index)
  {
    levelPopAnim.Play("level-pop-radial", PlayMode.StopAll);
  }

  public void ToAfterMenu()
  {

    backgroundImage.color = grayCircleAfterMenuColor;
  }

  public void SetProgressPerc(float perc)
  {
    // Truncates to steps of 1/50, so 0.537 becomes 26/50 = 0.52 and the fill never shows a partial
    // step.
    float val = (int)(50 * perc) / 50f;
    progSectorImage.fillAmount = val;
  }

  public void ShowNewBest()
  {
    // Keeps a second call from restarting the animation; ToStart hides the label again.
    if (newBestText.gameObject.active)
    {
      return;
    }
    newBestText.gameObject.SetActive(true);
    levelPopAnim.Play("new-best-anim", PlayMode.StopAll);
  }

  public void ShowLevelComplete(Color nextLevelColor)
  {
    levelPopAnim.Play("level-pop-radial", PlayMode.StopAll);
  }

  /// <summary>
  /// Toggles the whole widget, so hiding it also halts any coroutine it is running.
  /// </summary>
  private void SetProgressBarEnabled(bool value)
  {
    gameObject.SetActive(value);
  }

  private void SetProgressLevel(int level, Color color)
  {

    levelText.text = string.Empty + level;
    SetProgressColor(color);
  }

  /// <summary>
  /// Eases the fill from its current amount to 0 over 0.25 s, then sets exactly 0 because the last
  /// eased frame may not reach it.
  /// </summary>
  private System.Collections.IEnumerator ResetSlider()
  {
    float start = progSectorImage.fillAmount;
    float stop = 0f;

    float time = 0f;
    float dur = .25f;
    while (time < dur)
    {
      time += Time.deltaTime;
      float perc = Tools.Juice(time / dur, Tools.Flavor.SMOOTHER);
      float fillAmount = Mathf.Lerp(start, stop, perc);
      progSectorImage.fillAmount = fillAmount;
      yield return new WaitForEndOfFrame();
    }

    progSectorImage.fillAmount = 0;
  }
}
