/*
 * Shows one slot symbol picked by index from a sprite list, plus a highlight overlay. Each
 * ShowHighLight(true) runs one fade-up-and-back cycle on the overlay and then hides it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HighLightSlotTile : MonoBehaviour
{
    public Sprite[] sprites;
    public Image shapeImage;
    public Image HighLight;
    private int _type;


    /// <summary>
    /// Starting and ending overlay color: white at 0.2 alpha; the fade peaks at 0.8 alpha.
    /// </summary>
    private Color OriHighlightColor = new Color(1f,1f,1f,0.2f);

    /// <summary>
    /// Length in seconds of one full cycle; the fade rises for the first half and falls for the
    /// second.
    /// </summary>
    private float _FlashIntervalTime = 0.8f;

    private float _CurFlashPassTime;
    private Coroutine _FlashCoroutine;

    // Use this for initialization
    void Start ()
    {
    }

    void OnEnable()
    {
        // Unity stops coroutines when the object is disabled, so this hides any overlay a stopped
        // flash left visible.
        HighLight.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public void SetTileType(int type)
    {
        _type = type;
        // The type must be a valid index into sprites.
        shapeImage.sprite = sprites[type];
    }

    public void ShowHighLight(bool bShow)
    {
        HighLight.gameObject.SetActive(bShow);
        // A running flash stops first, so only one flash advances the timer; a hide starts none.
        if (_FlashCoroutine != null)
        {
            StopCoroutine(_FlashCoroutine);
        }
        // Unity refuses to start a coroutine on an inactive object; in that case the overlay is
        // left shown without flashing.
        if(bShow && gameObject.activeInHierarchy)
        {
            _FlashCoroutine = StartCoroutine(HighlightFlashTile());
        }

    }

    IEnumerator HighlightFlashTile()
    {
        _CurFlashPassTime = 0;
        // 0.4 s with the default interval. At 0.2 s the alpha is 0.5 rising, and at 0.6 s it is
        // 0.5 falling.
        float halfFlashIntervalTime = _FlashIntervalTime / 2;

        Color oriColor = OriHighlightColor;

        Color targetColor = new Color(oriColor.r, oriColor.g, oriColor.b, 0.8f);

        while (true)
        {
            _CurFlashPassTime += Time.deltaTime;

            if (_CurFlashPassTime < halfFlashIntervalTime)
            {
                HighLight.color = Color.Lerp(oriColor, targetColor, _CurFlashPassTime / halfFlashIntervalTime);
            }
            else if(_CurFlashPassTime >=  halfFlashIntervalTime && _CurFlashPassTime < _FlashIntervalTime)
            {
                HighLight.color = Color.Lerp(targetColor, oriColor, (_CurFlashPassTime - halfFlashIntervalTime) / halfFlashIntervalTime);
            }
            else
            {
                // After one full interval, the color is reset and the overlay is hidden, ending
                // the coroutine.
                _CurFlashPassTime = 0;
                //Cur PlayMode has finished.
                HighLight.color = oriColor;
                HighLight.gameObject.SetActive(false);
             
                break;
            }
            yield return null;
        }
    }
}
