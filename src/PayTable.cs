using UnityEngine;

/// <summary>
/// The pay table panel: one PayItem row per symbol sprite, stacked downward from the panel's top.
/// </summary>
public class PayTable : MonoBehaviour
{
    public Sprite[] sprites;

    /// <summary>
    /// Rows already drawn are replaced, so drawing again after the sprites change is safe.
    /// </summary>
    public void DrawPayTable(GameObject payItemPrefab)
    {
        foreach (PayItem oldItem in GetComponentsInChildren<PayItem>(true))
        {
            Destroy(oldItem.gameObject);
        }

        float rowHeight = payItemPrefab.GetComponent<RectTransform>().rect.height;
        for (int i = 0; i < sprites.Length; i++)
        {
            GameObject row = Instantiate(payItemPrefab);
            row.name = "PayItem" + (i + 1).ToString("000");
            row.transform.SetParent(transform);
            row.transform.localScale = Vector3.one;
            row.transform.localPosition = Vector3.down * i * rowHeight;
            row.GetComponent<PayItem>().sprite.sprite = sprites[i];
        }
    }
}
