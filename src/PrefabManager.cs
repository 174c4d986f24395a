using UnityEngine;

/// <summary>
/// Holds the prefabs that the scripts spawn, and spawns them.
/// </summary>
public class PrefabManager : MonoBehaviour {

	public static PrefabManager instance;

	// 0 step dust, 1 landing dust, 2 jump dust, 3 puff.
	[Header("particles")]
	public GameObject[] dustParticles0;

	void Awake () {
		instance = this;
	}

	public GameObject SpawnPrefab (GameObject _prefab, Vector3 _pos, Quaternion _rot) {
		return Instantiate (_prefab, _pos, _rot);
	}
}
