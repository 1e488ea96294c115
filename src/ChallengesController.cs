using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge button and panel. Challenges are "coming soon" in this build: nothing selects
/// one, so no challenge is ever active and GetCurrentLevel gives -1. A finished level still comes
/// through FinishChallenge on its way to the menu.
/// </summary>
public class ChallengesController : MonoBehaviour
{
    // --------------------------------
    // Controllers
    // --------------------------------

    [Header("Controllers")]

    [SerializeField]
    private AppController appController;

    [SerializeField]
    private GameController gameController;

    [SerializeField]
    private MenuController menuController;

    [SerializeField]
    private ShopController shopController;

    // --------------------------------
    // Challenge Button
    // --------------------------------

    [Header("Challenge Button")]

    [SerializeField]
    private Button challengeButton;

    [SerializeField]
    private Animation challengeButtonAnimation;

    [SerializeField]
    private Text challengeButtonCompletionText;

    // --------------------------------
    // Tubes
    // --------------------------------

    [Header("Tubes")]

    [SerializeField]
    private Material tubeMaterial;

    [SerializeField]
    private Color defaultTubeColor = Color.white;

    // --------------------------------
    // Useful Variables
    // --------------------------------

    // Nothing in this build sets these: no challenge can be picked.
    private bool challengeActive;

    private int currentLevelIndex = -1;

    private bool challengePanelOut;

    public void OnStartGame()
    {
        challengeButtonAnimation.Play("challenge-button-pop-away");
    }

    public void OnBackToStart()
    {
        challengeButtonAnimation.Play("challenge-button-pop-appear");
    }

    public void SetInteractable(bool value)
    {
        challengeButton.interactable = value;
    }

    public void SetOut(bool value)
    {
        challengePanelOut = value;
    }

    public bool GetChallengeActive()
    {
        return challengeActive;
    }

    public bool GetChallengePanelOut()
    {
        return challengePanelOut;
    }

    /// <summary>
    /// Returns -1 whenever no challenge is active.
    /// </summary>
    public int GetCurrentLevel()
    {
        if (challengeActive)
        {
            return currentLevelIndex;
        }
        return -1;
    }

    /// <summary>
    /// Leveling mode has no challenge button: levels follow one another instead.
    /// </summary>
    public void HideChallengeButton()
    {
        challengeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens or closes the panel the way the shop does; the shop button stays non-interactive
    /// while the panel is out.
    /// </summary>
    public void OnChallengeButton()
    {
        if (!challengePanelOut)
        {
            challengeButtonAnimation.Play("challenge-button-pop-out");
            menuController.SetStartButtonActive(false);
        }
        else
        {
            challengeButtonAnimation.Play("challenge-button-pop-back");
            // Input comes back after 0.3 seconds so the closing tap does not reach gameplay. Run
            // on the game controller, since this object can be switched off.
            gameController.StartCoroutine(gameController.WaitThenEnableInput(0.3f));
        }

        menuController.PlayButtonSound();
        challengePanelOut = !challengePanelOut;
        shopController.SetInteractable(!challengePanelOut);
    }

    /// <summary>
    /// The start button while a challenge is picked: its level is already laid out, so the round
    /// starts at once.
    /// </summary>
    public void OnLevelMenuStartButton()
    {
        challengePanelOut = false;
        gameController.StartLevelRound();
    }

    /// <summary>
    /// After a level restart the buttons go away, as ShopController does; a challenge restart
    /// leaves them as they are.
    /// </summary>
    public IEnumerator AfterStartButton(bool challengeRestart)
    {
        if (!challengeRestart)
        {
            yield return new WaitForSeconds(0.5f);
            challengeButtonAnimation.Play("challenge-button-pop-back-disappear");
            shopController.OnChallengeStart();
        }
    }

    /// <summary>
    /// A reached target: a running challenge is marked done, the completions are saved a moment
    /// later, and the menu moves the level up and saves it.
    /// </summary>
    public void FinishChallenge()
    {
        if (challengeActive && currentLevelIndex >= 0 && currentLevelIndex < appController.challengeCompletions.Length)
        {
            appController.challengeCompletions[currentLevelIndex] = true;
        }
        gameController.StartCoroutine(gameController.WaitThenSaveChallengeCompletions());
        menuController.FinishChallenge();
    }

    /// <summary>
    /// Refreshes the button's done/total readout, when the scene has one.
    /// </summary>
    public void UpdatePanel()
    {
        if (challengeButtonCompletionText == null)
        {
            return;
        }
        int done = 0;
        for (int i = 0; i < appController.challengeCompletions.Length; i++)
        {
            if (appController.challengeCompletions[i])
            {
                done++;
            }
        }
        challengeButtonCompletionText.text = done + "/" + appController.challengeCompletions.Length;
    }

    /// <summary>
    /// Tubes go back to their plain colour outside challenges. Scenes without a shared tube
    /// material have nothing to reset.
    /// </summary>
    public void ResetTubeColor()
    {
        if (tubeMaterial != null)
        {
            tubeMaterial.color = defaultTubeColor;
        }
    }

    /// <summary>
    /// While a new ball is shown neither button takes taps; GameController.HideUnlockBall turns
    /// both back on.
    /// </summary>
    public void OnShowUnlock()
    {
        challengePanelOut = false;
        SetInteractable(false);
        shopController.SetInteractable(false);
    }

    /// <summary>
    /// Puts the button back in the home layout (false) or the in-level layout (true) after a ball
    /// unlocked on the way back from a level.
    /// </summary>
    public void ReLayer(bool inLevel)
    {
        challengePanelOut = false;
        if (inLevel)
        {
            challengeButtonAnimation.Play("challenge-button-pop-back-disappear");
        }
        else
        {
            challengeButtonAnimation.Play("challenge-button-pop-appear");
        }
    }

    /// <summary>
    /// Back at the menu after a level. A finished challenge is over; an unfinished one stays
    /// picked for another try.
    /// </summary>
    public void OnBackFromFinished(bool finished)
    {
        if (finished)
        {
            challengeActive = false;
            currentLevelIndex = -1;
        }
        challengePanelOut = false;
        UpdatePanel();
    }
}
