/*
 * Keeps a persistent AdTimer that grows by one each second while GameController.isGamePlay is
 * true. The first instance becomes Instance and duplicates destroy their GameObject.
 */
using UnityEngine;

public class TimerManager : MonoBehaviour {
   public static TimerManager Instance;
    [HideInInspector]
    public float AdTimer;
    [HideInInspector]
    public float currentLevelPlayTime;
    float recordCurrentTime;
    bool currentTimeRecorded=false;
    
     void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);

        // IsInvoking keeps a second repeating timer from starting on this component.
        if (IsInvoking("IncreseTimer") == false)
        {
            InvokeRepeating("IncreseTimer", 1f, 1f);
        }
    }

    public void IncreseTimer()
    {
        if (GameController.isGamePlay == true)
    {
        AdTimer += 1;
    }
    }
}
