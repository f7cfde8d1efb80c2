using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton for background music and pooled sound effects; effects are tracked in
/// AliveAudio by clip name, so one entry per name.
/// </summary>
public class AudioManager : MonoBehaviour {

	static AudioManager instance = null;

	public AudioSource m_AudioMgr;
	private AudioClip m_PlayClip = null;
	private string m_CurMusicName = string.Empty;
	private bool m_bEnableSoundFX = true;

	[HideInInspector]
	public Dictionary<string, Audio> AliveAudio = new Dictionary<string, Audio> ();
	public GameObject AudioPrefab;

	public static AudioManager Instance {
		get {
			return instance ;
		}
	}

	public bool EnableSoundFX {
		get {
			return this.m_bEnableSoundFX;
		}
		set {
			m_bEnableSoundFX = value;
			if (!m_bEnableSoundFX) {
				this.StopBG ();
				this.ClearAllSoundEffect ();
			} else {
				// Turning sound back on resumes background music only in the Lobby scene;
				// elsewhere it stays silent until PlayBG is called.
				if (SceneManager.GetActiveScene().name.Equals ("Lobby"))
					this.m_AudioMgr.Play ();
			}
		}
	}

	void Awake ()  
	{  
		// A second instance destroys its own object, so Instance keeps pointing at the first one.
		if (instance != null && instance != this)  
			Destroy(this.gameObject);  
		else {
			instance = this;  
		}

		DontDestroyOnLoad(this.gameObject );  
	}  

	/// <summary>
	/// Load a clip and play the background music
	/// </summary>
	/// <param name="fileName">clip filename</param>
	public void PlayBG (string fileName){

		// Asking for the track already playing does not restart it; StopBG clears the name so the
		// same track can be started again. With sound off the clip is only loaded, for turning
		// sound back on.
		if (!fileName.Equals(this.m_CurMusicName)) {
			m_PlayClip = Resources.Load ("Audio/Source/BGMusic/" + fileName) as AudioClip;
			m_AudioMgr.clip = m_PlayClip;
			if (m_bEnableSoundFX) {
				m_AudioMgr.Play ();

				this.m_CurMusicName = fileName;
			}
		} 

		Debug.Log("AudioManager::Play()");
	}

	/// <summary>
	/// Play background music
	/// </summary>
	/// <param name="clip">Clip.</param>
	public void PlayBG (AudioClip clip){
		// Unlike the name overload, this leaves m_CurMusicName unchanged.
		if (m_bEnableSoundFX) {
			m_AudioMgr.clip = clip;
			m_AudioMgr.Play ();
		}
	}

	/// <summary>
	/// check is back ground music playing
	/// </summary>
	/// <returns>is playing</returns>
	public bool IsBGPlaying(){
		if (m_AudioMgr != null &&
			m_AudioMgr.isPlaying ) {
			return true;
		} else
			return false;
	}

	/// <summary>
	/// Stop background music
	/// </summary>
	public void StopBG (){
		m_AudioMgr.Stop ();
		m_CurMusicName = string.Empty;
		Debug.Log("Stop background music");
	}

	public AudioSource Play(AudioClip clip, Transform emitter, float volume, float pitch,bool loop ){
		//Create an empty game object
		GameObject go = new GameObject ("Audio:" +clip.name );
		go.transform.position = emitter.position;
		go.transform.parent = emitter;
		//Create the source
		AudioSource source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		
		// One-shot objects destroy themselves after the clip length; looping ones stay until the
		// caller or emitter destroys them.
		if (!loop)
			Destroy (go, clip.length);
		return source;
	}

	public AudioSource Play(AudioClip clip, Vector3 point , bool loop ){
		return Play (clip, point, 1, 1, loop);
	}
	
	public AudioSource Play(AudioClip clip, Vector3 point, float volume, bool loop ){
		return Play (clip, point, volume, 1, loop);
	}
	
	public AudioSource Play(AudioClip clip, Vector3 point, float volume, float pitch, bool loop ){

		//Create an empty game object
		GameObject go = new GameObject ("Audio:" +clip.name );
		go.transform.position = point;

		//Create the source
		AudioSource source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		
		if (!loop)
			DestroyObject (go, clip.length);
		return source;
	}

	//============================ Sound Effect

	public void PlaySoundEffect (AudioClip clip, bool loop = false){
		if(clip == null)
			return;
		
		if( m_bEnableSoundFX && AudioPrefab != null){
			GameObject go = GameObjectPoolManager.Spawn (AudioPrefab, Vector3.zero, Quaternion.identity);
			go.transform.SetParent (transform );
			Audio audio = go.GetComponent<Audio> ();
			audio.ClipName = clip.name;
			if (!loop) {
				audio.PlaySoundOnce (clip);
				// Only the first live one-shot per name is tracked; an overlapping one plays but
				// StopSoundEffect cannot reach it.
				if(!this.AliveAudio.ContainsKey (clip.name))
					this.AliveAudio.Add (clip.name, audio );
			} else {
				// A loop already tracked under this name is not started again, so each clip loops
				// at most once; the spawned object goes back to the pool.
				if (!this.AliveAudio.ContainsKey (clip.name)) {
					audio.PlaySoundLoop (clip);
					this.AliveAudio.Add (clip.name, audio);
				} else {
					GameObjectPoolManager.Destroy (go);
				}
			}
		}
	}

	public void StopSoundEffect( AudioClip clip ){
		if (this.AliveAudio.ContainsKey (clip.name)) {
			this.AliveAudio[ clip.name].StopSound();
			this.AliveAudio.Remove (clip.name);
		}
	}

	/// <summary>
	/// Sets the sound volume.
	/// </summary>
	/// <param name="clip">Clip.</param>
	/// <param name="volume">Volume.</param> 
	public void SetSoundVolume( AudioClip clip, float volume ){
		if (this.AliveAudio.ContainsKey (clip.name)) {
			this.AliveAudio [clip.name].SetVolume (volume);
		}
	}

	public bool IsPlaying( AudioClip clip ){

		if (this.AliveAudio.ContainsKey (clip.name)) {
			return true;
		} else
			return false;
	}

	/// <summary>
	/// Removes the entry by name, even if it now belongs to a different Audio with the same clip
	/// name.
	/// </summary>
	public void RemoveFromAliveAudio( Audio audio ){
		if (this.AliveAudio.ContainsKey (audio.ClipName ) ){
			this.AliveAudio.Remove(audio.ClipName );
		}
	}

	public void ClearAllSoundEffect(){
		// Copying the values first keeps the enumeration valid even if StopSound changes
		// AliveAudio.
		List<Audio> audioList = new List<Audio> ();
		foreach (KeyValuePair<string, Audio> pair in this.AliveAudio) {
			audioList.Add (pair.Value );
		}

		foreach (Audio audio in audioList) {
			audio.StopSound ();
		}

		this.AliveAudio.Clear ();
	}
}
