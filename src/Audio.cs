using UnityEngine;
using System.Collections;

/// <summary>
/// The pooled sound player AudioManager spawns: it plays one clip once or in a loop, and gives its
/// object back to the pool when the clip ends or is stopped.
/// </summary>
public class Audio : MonoBehaviour {
	public string ClipName;
	private AudioSource source;

	private AudioSource Source {
		get {
			if (source == null) {
				source = GetComponent<AudioSource> () ?? gameObject.AddComponent<AudioSource> ();
			}
			return source;
		}
	}

	public void PlaySoundOnce (AudioClip clip) {
		Source.clip = clip;
		Source.loop = false;
		Source.Play ();
		StopAllCoroutines ();
		StartCoroutine (ReleaseAfter (clip.length));
	}

	public void PlaySoundLoop (AudioClip clip) {
		Source.clip = clip;
		Source.loop = true;
		Source.Play ();
	}

	public void StopSound () {
		StopAllCoroutines ();
		Release ();
	}

	public void SetVolume (float volume) {
		Source.volume = volume;
	}

	private IEnumerator ReleaseAfter (float seconds) {
		yield return new WaitForSeconds (seconds);
		Release ();
	}

	private void Release () {
		Source.Stop ();
		if (AudioManager.Instance != null && AudioManager.Instance.AliveAudio.ContainsKey (ClipName)
			&& AudioManager.Instance.AliveAudio[ClipName] == this) {
			AudioManager.Instance.RemoveFromAliveAudio (this);
		}
		GameObjectPoolManager.Destroy (gameObject);
	}
}
