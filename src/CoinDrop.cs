using UnityEngine;

/// <summary>
/// A win effect of WolfRun (the win box, the coin shower): ShowMotion shows its motion for
/// showTime seconds, then hides it again; a second call starts the time again.
/// </summary>
public class CoinDrop : MonoBehaviour
{
	public GameObject motion;
	public float showTime = 2f;

	public void ShowMotion()
	{
		motion.SetActive(true);
		CancelInvoke("HideMotion");
		Invoke("HideMotion", showTime);
	}

	private void HideMotion()
	{
		motion.SetActive(false);
	}
}
