/*
 * Runs the loading screen. After 0.5 seconds it picks a notice sprite by channel, and four seconds
 * later it starts loading MainScene asynchronously with activation held back. Update then drives a
 * percentage label and activates the scene at 100.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Umeng;

public class LoadingScene : MonoBehaviour
{
    public Text loadingText;

    public Image m_Heath;

    private float curProgressValue = 0;

    private AsyncOperation operation;

    private bool IsLoad = false;

    // Start is called before the first frame update
    void Start()
    {
        Invoke("SwitchHeath", 0.5f);
    }

    private void SwitchHeath()
    {
        if (GameDatas.ChannelStr == "4399")
        {
            m_Heath.sprite = Resources.Load<Sprite>("Heath/heath1");
        }
        else
        {
            m_Heath.sprite = Resources.Load<Sprite>("Heath/heath");
        }
        Invoke("SwitchToMainScene", 4);
    }

    private void SwitchToMainScene()
    {
        StartCoroutine(AsyncLoading());
    }

    IEnumerator AsyncLoading()
    {

        operation = SceneManager.LoadSceneAsync("MainScene");
        IsLoad = true;
        //设置为false，达到进度条读完之后会一直保持着（0.9f），里面不写，则值会变为1，然后加载界面会闪一下就会跳转过去  
        operation.allowSceneActivation = false;
        yield return operation;
    }

    // Update is called once per frame
    void Update()
    {
        // The operation that Update reads exists only after AsyncLoading has run, so nothing
        // happens before then.
        if (!IsLoad)
        {
            return;
        }

        //因为progress只能达到0.9f，加载界面的curProgressValue只至90f，然后会有一个视觉上的停顿，使之变得完美  
        if (curProgressValue >= 90 & curProgressValue < 100)
        {
            // With activation held, progress stops at 0.9, so from 90 the value climbs by one per
            // frame; 90 reaches 100 in ten frames.
            curProgressValue++;
        }
        else if (curProgressValue <= 90)
        {
            // Below 90 the label mirrors load progress rounded up, e.g. a progress of 0.537 shows
            // 54.
            curProgressValue = Mathf.Ceil(operation.progress * 100);
        }

        loadingText.text = curProgressValue + "%";
        if (curProgressValue >= 100)//切换场景  
        {
            // The scene switches only once the count reaches 100.
            operation.allowSceneActivation = true;
            loadingText.text = "100%";
        }
    }
}
