/*
 * Holds inspector references to one image and its text labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayItem : MonoBehaviour {
	public Image sprite;
	public Text[] labels;
}
