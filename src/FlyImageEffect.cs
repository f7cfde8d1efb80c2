using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Ease = DG.Tweening.Ease;



/// <summary>
/// Singleton that flies a row of pooled images from a start rect to a target rect and punches the
/// target as each one arrives. The last instance to run Awake becomes Instance.
/// </summary>
public class FlyImageEffect : MonoBehaviour
{
    public delegate void OnEffectEnd();

    private static FlyImageEffect instance = null;

    public GameObject FlyObjPreb;
    public RectTransform CoinTarget;
    private RectTransform BeginTrans;
    private RectTransform EndTrans;
    /// <summary>
    /// 飞图的数量
    /// </summary>
    public int Number = 5;
    /// <summary>
    /// 每个图片的间隔
    /// </summary>
    public float SpiltSpace = 5;

    private float ImageWidth;
    private float ImageHeight;
    private List<GameObject> FlyObjs = new List<GameObject>();

    private GameObject EndPosObj;
    /// <summary>
    /// The target of each flight still under way, once per flight.
    /// </summary>
    private List<GameObject> FlyingTargets = new List<GameObject>();

    public OnEffectEnd OnEffectEndMethod = null;

    public static FlyImageEffect Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // Instance is set here, so callers must not use it before this object has awoken.
        instance = this;
        // Size comes from the prefab's RectTransform and is read once, so later prefab size
        // changes are not picked up.
        ImageWidth = FlyObjPreb.GetComponent<RectTransform>().rect.width;
        ImageHeight = FlyObjPreb.GetComponent<RectTransform>().rect.height;
        Debug.Log(ImageWidth + "|" + ImageHeight);
    }

    private void Start()
    {

    }

    /// <summary>
    /// time is not used; each image always takes 0.5 seconds plus its stagger delay.
    /// </summary>
    public void StartToFly(RectTransform beginTrans, RectTransform endTrans, OnEffectEnd endMethod, float time = 2.0f)
    {
        BeginTrans = beginTrans;
        EndTrans = endTrans;
        // The target is activated here and hidden again after the last image of the last flight
        // to it lands; each flight keeps its own target and callback.
        EndPosObj = endTrans.gameObject;
        EndPosObj.SetActive(true);
        FlyingTargets.Add(EndPosObj);
        OnEffectEndMethod = endMethod;

        // Number comes from the inspector, so it fixes how many images every call spawns.
        GenerateFlyImages(beginTrans, Number);
    }
    public void FlyToTopCoin(RectTransform beginTrans, OnEffectEnd endMethod)
    {
        StartToFly(beginTrans, CoinTarget, endMethod);
    }

    public void GenerateFlyImages(RectTransform beginTrans, int number)
    {
        float beginX = beginTrans.position.x;
        float beginY = beginTrans.position.y;
        int gapCount = number - 1;
        int numMinus2 = number - 2;
        // Centres a row of images around beginX, for example with 5 images of width 100 and
        // spacing 5, beginPosX is beginX - 210.
        float beginPosX = -(ImageWidth * numMinus2 + gapCount * SpiltSpace) / 2 - ImageWidth / 2 + beginX;
        float posX = 0;

        for (int i = 0; i < number; i = i + 1)
        {
            posX = beginPosX + i * (SpiltSpace + ImageWidth);
            // Every image starts at the same point; posX is computed but the start position
            // ignores it.
            Vector3 beginPos = new Vector3(beginX, beginY, 0);
            // Only the last image, which has the longest delay, hides the target and fires the end
            // callback.
            if (i == number - 1)
            {
                // Each image waits 0.1 seconds longer than the one before, so 5 images are
                // staggered over 0.4 seconds.
                GenerateFlyImage(beginPos, i * 0.1f, true);
            }
            else
            {
                GenerateFlyImage(beginPos, i * 0.1f, false);
            }
        }
    }

    public void GenerateFlyImage(Vector3 beginPos, float delayTime, bool bLastMove)
    {
        // This flight's target and callback, which a later StartToFly does not change.
        GameObject endPosObj = EndPosObj;
        OnEffectEnd endMethod = OnEffectEndMethod;
        GameObject goFly = GameObjectPoolManager.Spawn(FlyObjPreb, Vector3.zero, Quaternion.identity);
        goFly.transform.SetParent(this.transform);
        goFly.transform.position = beginPos;
        goFly.transform.localScale = Vector3.one;
        // FlyObjs holds the images in flight; each is removed when it goes back to the pool.
        FlyObjs.Add(goFly);

        var color = goFly.GetComponent<Image>().color;
        // Starts at half alpha and fades to full during the delay, so a pooled image that was
        // faded before is reset.
        goFly.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.5f);
        goFly.GetComponent<Image>().DOFade(1, 0.2f).SetDelay(delayTime);
        goFly.GetComponent<RectTransform>().DOMove(new Vector3(EndTrans.position.x, EndTrans.position.y, 0), 0.5f).SetEase(Ease.InCubic).SetDelay(delayTime).OnComplete(() =>
        {
            GameObjectPoolManager.Destroy(goFly);
            FlyObjs.Remove(goFly);
            
            if (bLastMove)
            {
                // The punch runs to completion before the target is hidden (unless another flight
                // to it is still under way) and the callback is called.
                endPosObj.GetComponent<RectTransform>().DOPunchScale(new Vector3(1.2f, 1.2f, 0), 0.1f, 10, 1).OnComplete(() =>
                {
                    FlyingTargets.Remove(endPosObj);
                    if (!FlyingTargets.Contains(endPosObj))
                    {
                        endPosObj.SetActive(false);
                    }
                    OnLastMoveEnd(endMethod);
                });
            }
            else
            {
                endPosObj.GetComponent<RectTransform>().DOPunchScale(new Vector3(1.2f, 1.2f, 0), 0.1f, 10, 1);
            }  
        });
    }

    private void OnLastMoveEnd(OnEffectEnd endMethod)
    {
        Debug.Log("Move End");

        if (endMethod != null)
        {
            endMethod();
        }
    }

    private void OnEachMoveEnd()
    {
    }

    private void Update()
    {

    }
}
