using UnityEngine;

/// <summary>
/// One a scene: the player and camera that the scripts share, the shared sources, the coins to
/// collect and quitting.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager instance;

	[HideInInspector]public Transform playerTransform;
	[HideInInspector]public PlayerScript playerScript;
	[HideInInspector]public CameraScript cameraScript;
	[HideInInspector]public Transform playerCamTransform;

	public Transform[] fruitTransforms;
	public Transform backgroundTransform;
	public TransitionScript globalTransition;

	[HideInInspector]public bool freeze;
	[HideInInspector]public bool showUI;
	[HideInInspector]public bool quitTriggered;

	[Header("coins")]
	public GameObject coinPrefab;
	public Vector3 coinDropPos;

	//AUDIO
	[HideInInspector]public AudioSource popSource;
	[HideInInspector]public AudioSource coinSource;
	[HideInInspector]public AudioSource globalSource;
	[HideInInspector]public AudioSource fruitCleanSource;

	void Awake () {
		instance = this;

		freeze = false;
		showUI = true;
		quitTriggered = false;
	}

	void Start () {
		//AUDIO
		popSource = AudioManager.instance.CreateSource (true, false, false);
		coinSource = AudioManager.instance.CreateSource (true, false, false);
		globalSource = AudioManager.instance.CreateSource (true, false, false);
		fruitCleanSource = AudioManager.instance.CreateSource (true, false, false);

		//coins
		// Each coin still to collect falls onto the table from above, so one left lying is dropped
		// again the next time the scene starts.
		if (coinPrefab != null) {
			for (int i = 0; i < SetupManager.instance.coinsToCollect; i++) {
				Vector3 _dropPos = coinDropPos;
				float _dpF = 0.05f;
				_dropPos.x += Random.Range (-_dpF, _dpF);
				_dropPos.z += Random.Range (-_dpF, _dpF);
				PrefabManager.instance.SpawnPrefab (coinPrefab, _dropPos, Quaternion.identity);
			}
		}
	}

	void Update () {
		//quit
		// Escape hides the UI through quitTriggered and quits once the fade is over.
		if (Input.GetKeyDown (KeyCode.Escape) && !quitTriggered) {
			quitTriggered = true;
			globalTransition.Reset (true, 4f, false, "", true);
		}
	}
}
