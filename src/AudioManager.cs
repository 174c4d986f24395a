using UnityEngine;

/// <summary>
/// Holds the game's clips, and makes and plays the sources that the scripts use.
/// </summary>
public class AudioManager : MonoBehaviour {

	public static AudioManager instance;

	[Header("clips")]
	public AudioClip fruitClean0;
	public AudioClip cleanTune0;
	public AudioClip pop0;
	public AudioClip coinGrab0;
	public AudioClip flyCatch0;
	public AudioClip bop0;
	public AudioClip stofzuigerLoop0;

	[Header("clip arrays")]
	public AudioClip[] coinLand0;
	public AudioClip[] glassTapClips0;
	public AudioClip[] glassLandClips0;
	public AudioClip[] fruitTapClips0;
	public AudioClip[] woosh0;
	public AudioClip[] schaar0;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Adds a source to this object: _bypassEffects plays it dry, _spatial places it in the world
	/// and _loop repeats its clip. Only the vacuum hum passes true for all three.
	/// </summary>
	public AudioSource CreateSource (bool _bypassEffects, bool _spatial, bool _loop) {
		AudioSource _source = gameObject.AddComponent<AudioSource> ();
		_source.bypassEffects = _bypassEffects;
		_source.spatialBlend = _spatial ? 1 : 0;
		_source.loop = _loop;
		return _source;
	}

	/// <summary>
	/// Plays the clip on that source at a random pitch and volume within the ranges.
	/// </summary>
	public void PlaySound (AudioSource _source, AudioClip _clip, float _pitchMin, float _pitchMax, float _volumeMin, float _volumeMax) {
		_source.clip = _clip;
		_source.pitch = Random.Range (_pitchMin, _pitchMax);
		_source.volume = Random.Range (_volumeMin, _volumeMax);
		_source.Play ();
	}
}
