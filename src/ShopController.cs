/*
 * Drives the ball-skin shop on the menu. It opens and closes the shop panel, colours one circle
 * per ball by locked or unlocked state, and opens a detail panel explaining how to unlock a locked
 * ball. Progress comes from AppController counters. Coin-priced balls 8 to 12 can be bought, with
 * coins deducted through GameController.OnStar, and ball 1 unlocks after opening a social page.
 * Selecting a ball activates only its GameObject and saves the index on AppController. It also
 * plays the clips that hide and show the four menu buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShopController : MonoBehaviour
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
    private ChallengesController challengesController;

    // --------------------------------
    // Shop Button Variables
    // --------------------------------

    [Header("Shop Button")]

    [SerializeField]
    private Button shopButton;

    [SerializeField]
    private Text shopButtonCompletionText;

    [SerializeField]
    private Image shopButtonFillImage;

    [SerializeField]
    private Color[] shopButtonFillColors;

    // --------------------------------
    // Panel
    // --------------------------------

    [Header("Panel")]

    [SerializeField]
    private Text panelTitleText;

    [SerializeField]
    private Image challengePanelImage;

    // --------------------------------
    // Level Panel
    // --------------------------------

    [Header("Level panel")]

    [SerializeField]
    private GameObject levelPanel;

    [SerializeField]
    private Image ballViewerImage;

    [SerializeField]
    private Text levelPanelDescriptionText;

    [SerializeField]
    private Slider levelSlider;

    [SerializeField]
    private Text sliderText;

    [SerializeField]
    private GameObject buyBtn;

    [SerializeField]
    private string[] levelPanelDescriptions;

    [Header("Level Action panel")]

    [SerializeField]
    private GameObject levelActionPanel;

    [SerializeField]
    private Image actionBallViewerImage;

    [SerializeField]
    private Text actionLevelPanelDescriptionText;

    [SerializeField]
    private Text actionButtonText;

    // --------------------------------
    // Shop Circles
    // --------------------------------

    [Header("Shop Circles")]

    [SerializeField]
    private GridLayoutGroup shopPanelGridLayoutGroup;

    [SerializeField]
    private Image[] shopPanelCircleImages;

    [SerializeField]
    private Image[] shopPanelCoverImages;

    [SerializeField]
    private Image[] shopPanelBallImages;

    [SerializeField]
    private Image[] shopPanelBallSelectImages;

    [SerializeField]
    private Color shopPanelCircleCompleteColor;

    [SerializeField]
    private Color shopPanelCircleDefaultColor;

    [SerializeField]
    private Color[] shopPanelBackgroundCircleColors;

    // --------------------------------
    // Balls
    // --------------------------------

    [Header("Shop Balls")]

    [SerializeField]
    private GameObject[] balls;

    [SerializeField]
    private Texture2D[] ballTextures;

    [SerializeField]
    private Sprite[] ballSprites;

    // --------------------------------
    // Animation
    // --------------------------------

    [Header("Animation")]

    [SerializeField]
    private Animation shopButtonAnimation;

    [SerializeField]
    private Animation noAdsAnimation;

    [SerializeField]
    private Animation leaderAnimation;

    [SerializeField]
    private Animation controlsAnimation;

    [Header("Behind frost")]

    [SerializeField]
    private Image behindFrost;

    // --------------------------------
    // Useful Variables
    // --------------------------------

    private bool actionButtonTappable = true;

    private bool challengeActive;

    /// <summary>
    /// True while the shop panel is open; flipped at the end of OnShopButton and also set directly
    /// through SetOut.
    /// </summary>
    private bool shopPanelOut;

    private int currentPageIndex;

    /// <summary>
    /// Ball last tapped in the shop; OnBuyButton and OnActionButton act on this index.
    /// </summary>
    private int selectedBallIndex;

    private Rect ballViewerRect = new Rect(0, 0, 504, 512);

    /// <summary>
    /// Number of balls; SelectBall walks this many entries of balls, and the shop button shows
    /// ballsComplete out of it.
    /// </summary>
    private int ballCount = 17;

    /// <summary>
    /// True only when the last panel opened was for a coin-priced ball and the coins at that moment
    /// covered its price.
    /// </summary>
    private bool isBuySkin;

    /// <summary>
    /// Price of the coin-priced ball last shown by UpdateLevelPanel, deducted by OnBuyButton.
    /// </summary>
    private int currentSkinMoney;

     /// <summary>
     /// Plays the pop-away clip on the four menu buttons when a game starts; OnBackToStart plays
     /// the matching appear clips.
     /// </summary>
     public void OnStartGame()
    {
        print(1);
        shopButtonAnimation.Play("shop-button-pop-away");
        noAdsAnimation.Play("noads-button-pop-away");
        leaderAnimation.Play("gc-button-pop-away");
        controlsAnimation.Play("controls-button-pop-away");
    }

    public void OnBackToStart()
    {
        print(2);
        shopButtonAnimation.Play("shop-button-pop-appear");
        noAdsAnimation.Play("noads-button-pop-appear");
        leaderAnimation.Play("gc-button-pop-appear");
        controlsAnimation.Play("controls-button-pop-appear");
    }

    public void OnChallengeStart()
    {
        print(3);
        shopButtonAnimation.Play("shop-button-pop-back-disappear");
        noAdsAnimation.Play("noads-button-pop-back-disappear");
        leaderAnimation.Play("gc-button-pop-back-disappear");
        controlsAnimation.Play("controls-button-pop-back-disappear");
    }

    public void SetInteractable(bool value)
    {
        shopButton.interactable = value;
    }

     /// <summary>
     /// Sets the open flag without playing any animation, so the next OnShopButton takes the branch
     /// that matches value.
     /// </summary>
     public void SetOut(bool value)
    {
        shopPanelOut = value;
    }

    // --------------------------------
    // Receive OnClick() Events from UI
    // --------------------------------

    public void OnShopButton()
    {
        Debug.Log("OnShopButton");
        // Closed: open the circle grid with both detail panels hidden, and show a dark overlay
        // that catches raycasts so the menu behind it cannot be tapped.
        if (!shopPanelOut)
        {
            shopButtonAnimation.Play("shop-button-pop-out");

            ShowLevelPanel(false);
            ShowLevelActionPanel(false);
            ShowShopCircles(true);
            behindFrost.gameObject.SetActive(true);
            behindFrost.GetComponent<Animation>().Play("black-frost-in");
            behindFrost.raycastTarget = true;
            menuController.SetStartButtonActive(false);

        }
        else
        {
            shopButtonAnimation.Play("shop-button-pop-back");
            // The chosen ball index is saved before the game view is rebuilt with it.
            appController.SaveCurrentBallIndex();
            behindFrost.GetComponent<Animation>().Play("black-frost-out");
            behindFrost.raycastTarget = false;
            menuController.OnCloseShop();
            // The tube and the player come back with the chosen ball; Show turns input on, so it
            // is turned off again until the wait below.
            gameController.Show(appController.currentBallIndex);
            gameController.SetInputEnabled(false);
            StartCoroutine(gameController.WaitThenEnableInput(0.3f));
        }

        menuController.PlayButtonSound();
        // The flag flips after either branch, so taps alternate open and close; challenges can be
        // used only while the shop is closed.
        shopPanelOut = !shopPanelOut;
        challengesController.SetInteractable(!shopPanelOut); 
    }

    /// <summary>
    /// An unlocked ball becomes current at once. A locked ball hides the grid and opens a detail
    /// panel filled by UpdateLevelPanel: ball 1 gets the action panel with the social button, and
    /// every other ball gets the progress panel.
    /// </summary>
    public void OnBallButton(int index)
    {
        if (appController.ballCompletions[index] == true)
        {
            // The marker on the old current ball is hidden before currentBallIndex changes,
            // otherwise two markers stay lit.
            shopPanelBallSelectImages[appController.currentBallIndex].gameObject.SetActive(false);
            shopPanelBallSelectImages[index].gameObject.SetActive(true);
            SelectBall(index);
            appController.currentBallIndex = index;
        }
        else
        {
            ShowShopCircles(false);
            UpdateLevelPanel(index);

            if(index == 1)
            {
                ShowLevelActionPanel(true);
                levelActionPanel.GetComponent<Animation>().Play("level-panel-pop-in");
            }
            else
            {
                ShowLevelPanel(true);
                levelPanel.GetComponent<Animation>().Play("level-panel-pop-in");
            }
        }

        menuController.PlayButtonSound();
        // Stored in both branches, so a later Buy or Action tap refers to this ball.
        selectedBallIndex = index;
    }

    /// <summary>
    /// Returns from a detail panel to the circle grid without changing the selection.
    /// </summary>
    public void OnOkButton()
    {
        ShowShopCircles(true);
        ShowLevelPanel(false);
        ShowLevelActionPanel(false);
        menuController.PlayButtonSound();
    }

    /// <summary>
    /// isBuySkin and currentSkinMoney come from the last UpdateLevelPanel call, so they reflect the
    /// coin count when the panel opened, not at tap time. A purchase clears isBuySkin, so a second
    /// tap on the same panel buys nothing.
    /// </summary>
    public void OnBuyButton()
    {
        var index = selectedBallIndex;
        var money = currentSkinMoney;
        if(isBuySkin)
        {
            isBuySkin = false;
            // The unlock runs 0.2 s later in WaitThenUnlock, while the coin deduction and save
            // happen at once.
            StartCoroutine(WaitThenUnlock(index));
            // Coins are removed by passing a negative amount; e.g. ball 8 passes -490.
            gameController.OnStar(-money);
            appController.SaveCoinCount();
        }
    }

    /// <summary>
    /// Only ball 1 has an action. It opens the Instagram page through Native and then unlocks ball
    /// 1 after 0.2 s; taps on other balls only play the button sound.
    /// </summary>
    public void OnActionButton()
    {
        actionButtonTappable = false;

        Debug.Log("selected " + selectedBallIndex);

       
        if (selectedBallIndex == 1)
        {
            Native.OpenBelvotecInstagram();
            StartCoroutine(WaitThenUnlock(1));
        }
       
        menuController.PlayButtonSound();
    }


    /// <summary>
    /// 0.2 s after the tap, hides the dark overlay and asks GameController to unlock the ball at
    /// index.
    /// </summary>
    public IEnumerator WaitThenUnlock(int index)
    {
        yield return new WaitForSeconds(0.2f);
        behindFrost.gameObject.SetActive(false);
        gameController.UnlockNowAtIndex(index);

    }

    public void RestartChallenge()
    {
        StartCoroutine(_OnStartButton(true));
    }

    /// <summary>
    /// When not restarting, waits 0.5 s and then plays the back-disappear clips on the four menu
    /// buttons; with restart true it ends at once.
    /// </summary>
    private IEnumerator _OnStartButton(bool restart)
    {

        // wait a sec then animate buttons away to start game
        if (!restart)
        {
            yield return new WaitForSeconds(0.5f);
            shopButtonAnimation.Play("shop-button-pop-back-disappear");
            noAdsAnimation.Play("noads-button-pop-back-disappear");
            leaderAnimation.Play("gc-button-pop-back-disappear");
            controlsAnimation.Play("controls-button-pop-back-disappear");
        }
       
     }

    public bool GetShopPanelOut()
    {
        return shopPanelOut;
    }

    /// <summary>
    /// Returns the page index only while a challenge is active, otherwise -1.
    /// </summary>
    public int GetCurrentPage()
    {
        if (challengeActive)
        {
            return currentPageIndex;
        }
        return -1;


    }
    public Sprite GetCurrentBallSprite()
    {
        // Indexed by currentBallIndex, so ballSprites needs an entry for every ball.
        return ballSprites[appController.currentBallIndex];
    }


    // --------------------------------
    // Private functions
    // --------------------------------

    private void Start()
    {
        // UpdateAll is delayed by 0.1 s; the two flags below are set at once, before it runs.
        StartCoroutine(WaitThenUpdateAll());
        shopPanelOut = false;
        challengeActive = false;
    }

    private IEnumerator WaitThenUpdateAll()
    {
        yield return new WaitForSeconds(0.1f);
        UpdateAll();
    }

    /// <summary>
    /// Refreshes the shop button, the circle colours and the active ball from AppController; e.g. 5
    /// of 17 balls complete shows 5/17 and fills about 0.29 of the image.
    /// </summary>
    public void UpdateAll()
    {
        // update shop button
        shopButtonCompletionText.text = (appController.ballsComplete + "/" + ballCount);
        // Both operands are cast to float; integer division would give 0 until every ball is
        // complete.
        float targetFillAmount = (float)appController.ballsComplete / (float)ballCount;
        shopButtonFillImage.fillAmount = targetFillAmount;

        // update shop circles
        UpdateShopCircles();

        // select current ball
        SelectBall(appController.currentBallIndex);
    }


    private void ShowShopCircles(bool value)
    {
        panelTitleText.gameObject.SetActive(value);
        shopPanelGridLayoutGroup.gameObject.SetActive(value);
    }

    private void UpdateShopCircles()
    {
        // update images 

        for (int i = 0; i < shopPanelCoverImages.Length; i++)
        {
            bool complete = appController.ballCompletions[i];
            // An unlocked ball has a clear cover and a white circle; a locked ball has a white
            // cover over the second background colour.
            shopPanelCoverImages[i].color = complete ? Color.clear : Color.white;
            shopPanelCircleImages[i].color = complete ? Color.white : shopPanelBackgroundCircleColors[1];
        }
        // Only switches the current ball's marker on; other markers are managed by OnBallButton.
        shopPanelBallSelectImages[appController.currentBallIndex].gameObject.SetActive(true);
    }

    private void ShowLevelPanel(bool value)
    {
        levelPanel.SetActive(value);
    }

     private void ShowLevelActionPanel(bool value)
    {
        levelActionPanel.SetActive(value);
    }

    /// <summary>
    /// Fills both detail panels for a locked ball and builds a progress line from a goal and a
    /// current value. Balls 1 to 3 count games played, 4 to 7 the best score, 8 to 12 coins, and 13
    /// to 16 show a fixed 0/1.
    /// </summary>
    private void UpdateLevelPanel(int index)
    {
        ballViewerImage.sprite = ballSprites[index];
        actionLevelPanelDescriptionText.text = levelPanelDescriptions[index];
        actionBallViewerImage.sprite = ballSprites[index];
        // Hidden by default and shown again only in the coin-priced cases.
        buyBtn.SetActive(false);

        int current = 0;
        int goal = 0;

        switch (index)
        {
            case 1:
                goal = 10;
                current = appController.lifetimeTotalGamesPlayed;
                break;
            case 2:
                goal = 40;
                current = appController.lifetimeTotalGamesPlayed;
                break;
            case 3:
                goal = 99;
                current = appController.lifetimeTotalGamesPlayed;
                break;
            case 4:
                goal = 199;
                current = appController.bestScore;
                break;
            case 5:
                goal = 499;
                current = appController.bestScore;
                break;
            case 6:
                goal = 999;
                current = appController.bestScore;
                break;
            case 7:
                goal = 3999;
                current = appController.bestScore;
                break;
            case 8:
                // Example: 500 coins against 490 sets isBuySkin true with price 490; with 480
                // coins it stays false, so the Buy button shows but buys nothing.
                goal =  490;
                current = appController.coinCount;
                isBuySkin = current >= goal;
                currentSkinMoney = goal;
                buyBtn.SetActive(true);
                break;
            case 9:
                goal =  590;
                current = appController.coinCount;
                isBuySkin = current >= goal;
                currentSkinMoney = goal;
                buyBtn.SetActive(true);
                break;
            case 10:
                goal =  690;
                current = appController.coinCount;
                isBuySkin = current >= goal;
                currentSkinMoney = goal;
                buyBtn.SetActive(true);
                break;
            case 11:
                goal =  790;
                current = appController.coinCount;
                isBuySkin = current >= goal;
                currentSkinMoney = goal;
                buyBtn.SetActive(true);
                break;
            case 12:
                goal =  890;
                current = appController.coinCount;
                isBuySkin = current >= goal;
                currentSkinMoney = goal;
                buyBtn.SetActive(true);
                break;
            case 13:
               goal = 1;
                current = 0;
                break;
            case 14:
                goal = 1;
                current = 0;
                break;
            case 15:
             goal = 1;
                current = 0;
                break;
            case 16:
             goal = 1;
                current = 0;
                break;
        }

        // Example: ball 4 with best score 150 gives its description followed by (150/199) on a new
        // line.
        levelPanelDescriptionText.text = levelPanelDescriptions[index] + "\n" + "(" + current + "/" + goal + ")";


    }

    /// <summary>
    /// Activates only the ball object at index and saves it as current. An index outside 0 to
    /// ballCount-1 hides every ball and saves nothing.
    /// </summary>
    public void SelectBall(int index)
    {
        for (int i = 0; i < ballCount; i++)
        {
            bool active = i == index;
            balls[i].SetActive(active);
            if(active)
            {
                appController.currentBallIndex = i;
                appController.SaveCurrentBallIndex();
            }
        }
    }
}
