using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Ease = DG.Tweening.Ease;

/// <summary>
/// Rains pooled images down this object's rect, a few at a time, from StartToFall until
/// StopToFall. FlyImageEffect is its sibling.
/// </summary>
public class FallDownImageEffect : MonoBehaviour
{
    public GameObject FallObjPreb;
    /// <summary>
    /// Images started together, at random places along the top.
    /// </summary>
    public int Number = 5;
    /// <summary>
    /// Seconds between two groups.
    /// </summary>
    public float SpawnInterval = 0.3f;
    /// <summary>
    /// Seconds an image takes from the top to the bottom.
    /// </summary>
    public float FallTime = 1.5f;

    private Coroutine FallCoroutine;
    private List<GameObject> FallObjs = new List<GameObject>();

    /// <summary>
    /// Shows the effect; a second call while it falls changes nothing.
    /// </summary>
    public void StartToFall()
    {
        gameObject.SetActive(true);
        if (FallCoroutine == null)
        {
            FallCoroutine = StartCoroutine(Fall());
        }
    }

    /// <summary>
    /// Stops new images and hides the ones falling; each goes back to the pool when its fall ends.
    /// </summary>
    public void StopToFall()
    {
        if (FallCoroutine != null)
        {
            StopCoroutine(FallCoroutine);
            FallCoroutine = null;
        }
        foreach (GameObject go in FallObjs)
        {
            go.SetActive(false);
        }
        FallObjs.Clear();
    }

    private IEnumerator Fall()
    {
        Rect area = GetComponent<RectTransform>().rect;
        while (true)
        {
            for (int i = 0; i < Number; i++)
            {
                GenerateFallImage(Random.Range(area.xMin, area.xMax), area.yMax, area.yMin, i * SpawnInterval / Number);
            }
            yield return new WaitForSeconds(SpawnInterval);
        }
    }

    private void GenerateFallImage(float x, float top, float bottom, float delayTime)
    {
        GameObject goFall = GameObjectPoolManager.Spawn(FallObjPreb, Vector3.zero, Quaternion.identity);
        goFall.transform.SetParent(transform);
        goFall.transform.localPosition = new Vector3(x, top, 0);
        goFall.transform.localScale = Vector3.one;
        FallObjs.Add(goFall);

        goFall.transform.DOLocalMove(new Vector3(x, bottom, 0), FallTime).SetEase(Ease.InQuad).SetDelay(delayTime).OnComplete(() =>
        {
            FallObjs.Remove(goFall);
            GameObjectPoolManager.Destroy(goFall);
        });
    }
}
