using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TestOnly : MonoBehaviour {

	public Text testText;
	private int elapsedSeconds;
	private Coroutine coroutineHandler;
	public Image TestImage;
	public RectTransform StartRT;
	public RectTransform TargetRT;
	public FlyImageEffect FIEffect;
	public AudioClip testSoundClip;
	public AudioClip testEndClip;
	public List<DelaySoundData> delayDatas = new List<DelaySoundData>();

	public struct DelaySoundData {
		public IEnumerator CoroutineHandler;
		public AudioClip PlayingSound;
		public AudioClip EndSound;
	}

	// Use this for initialization
	void Start () {
		NumberCounter.Instance.SetTextCountTo (testText, 1000000, 10);

		Debug.Log ("Init:" + TargetRT.position);
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp (KeyCode.R)) {
			Debug.Log ("Stop Coroutine");
			StopDelaySound (testSoundClip);
		}
	}

	IEnumerator Count() {
		while (true) {
			yield return new WaitForSeconds (1);
			Debug.Log (elapsedSeconds++);
		}
	}

	public void OnClickButton() {
		Debug.Log ("Click Button");

		DelaySoundData data = new DelaySoundData();

		//Start Sound
		AudioManager.Instance.PlaySoundEffect (testSoundClip, true);
		data.PlayingSound = testSoundClip;
		data.EndSound = testEndClip;

		//Store Sound & delay play sound
		data.CoroutineHandler = DelayPlaySound(2f, data);
		// Starting from the stored enumerator lets StopCoroutine cancel this same run later.
		StartCoroutine(data.CoroutineHandler);

		//Remove old data
		delayDatas.Clear ();
		//Add new data
		delayDatas.Add (data);
	}

	/// <summary>
	/// Runs once per press: after time seconds the looping clip is stopped, the ending clip is
	/// played once and the clip's entry is dropped. data is a copy taken before CoroutineHandler
	/// was set.
	/// </summary>
	IEnumerator DelayPlaySound(float time, DelaySoundData data) {
		yield return new WaitForSeconds (time);

		//Play Ending Sound
		Debug.LogError ("Stop Sound for a while:" + data.PlayingSound.name);

		AudioManager.Instance.StopSoundEffect(data.PlayingSound);
		AudioManager.Instance.PlaySoundEffect (data.EndSound, false);
		delayDatas.RemoveAll (d => d.PlayingSound == data.PlayingSound);
	}

	void StopDelaySound(AudioClip soundClip) {
		foreach (DelaySoundData data in delayDatas) {
			// Matches by clip name, so any clip with the same name counts; only the last press is
			// held in delayDatas.
			if (data.PlayingSound.name == soundClip.name) {
				Debug.LogError ("Stop Sound");
				StopCoroutine (data.CoroutineHandler);
				AudioManager.Instance.StopSoundEffect (data.PlayingSound);
				AudioManager.Instance.PlaySoundEffect (data.EndSound, false);
			}
		}
		delayDatas.RemoveAll (d => d.PlayingSound.name == soundClip.name);
	}
}
