/*
 * A short-lived sprite effect that destroys its own GameObject 1.5 seconds after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Juice : MonoBehaviour
{
    [System.Serializable]
    struct SpriteStruct
    {
        [SerializeField]
        public Sprite[] spriteLeftArr;
        [SerializeField]
        public Sprite[] spriteRightArr;
    }

    [SerializeField]
    private Image fruitImg;
    [SerializeField]
    private SpriteStruct[] spriteList;

    // Start is called before the first frame update
    void Start()
    {
        Invoke("Close", 1.5f);
    }

    /// <summary>
    /// Uses the left sprite set of entry id when type is 0 and the right set otherwise, then picks
    /// one sprite at random, applies native size and a random scale from 0.7 to 1.1. The chosen
    /// array must not be empty.
    /// </summary>
    public void SetColor(int id, int type)
    {
        Sprite[] spriteArr;
        if (type == 0)
        {
            spriteArr = spriteList[id].spriteLeftArr;
        }
        else
        {
            spriteArr = spriteList[id].spriteRightArr;
        }
        fruitImg.sprite = spriteArr[Random.Range(0, spriteArr.Length)];
        fruitImg.SetNativeSize();
        fruitImg.transform.localScale = Vector3.one * Random.Range(0.7f,1.1f);
    }

    private void Close()
    {
        Destroy(gameObject);
    }
}
