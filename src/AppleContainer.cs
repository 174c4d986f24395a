/*
 * Each scene's fruit has one of these containers, which sets up and tracks its pests. Awake
 * registers the singleton, shows only the fruit object matching SetupManager's current fruit index
 * and sets the pest amounts for that fruit. Start then drops plants, flies and baby worms onto
 * surfaces found by linecasts from the container's position, and counts each one it places in a
 * Cur counter. Other scripts lower those counters as pests are removed; BabyWormScript does this
 * for worms. Each Update turns the counters into the clean flag, plays the clean sounds once and
 * shows a check object per cleared pest type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppleContainer : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so other scripts can use it from their own Start or Update onward; if
    /// several containers wake, the last one wins.
    /// </summary>
    public static AppleContainer instance;

    private Transform myTransform;

    [Header("fruit")]
    public GameObject[] fruitObjects;

    [Header("prefabs")]
	public GameObject plantPrefab;
	public GameObject flyPrefab;
    public GameObject babyWormPrefab;

    [Header("amounts")]
	public int plantCount;
	public int flyCount;
    public int babyWormCount;

    [HideInInspector]
    public int plantCountCur;
    [HideInInspector]
    public int flyCountCur;
    [HideInInspector]
    public int babyWormCountCur;

    [Header("layerMasks")]
    public LayerMask layerMasksCheck;

    [HideInInspector]
    public bool clean;

    /// <summary>
    /// Latches after the first clean frame so the two clean sounds play only once; nothing shown
    /// resets it after Awake.
    /// </summary>
    private bool playedCleanSound;

    private AudioSource cleanTuneSource;

    void Awake() {
        instance = this;

        // Created in Awake so the source exists before Update can first play the clean tune on it.
        cleanTuneSource = AudioManager.instance.CreateSource(true, false, false);

        clean = false;

        playedCleanSound = false;

        //enable fruit object
        if (fruitObjects != null && fruitObjects.Length > 0) {
            for (int i = 0; i < fruitObjects.Length; i++) {
                // The object whose index equals curFruitIndex is the only one left active; with an
                // index outside the array, every fruit object is hidden.
                fruitObjects[i].SetActive(i == SetupManager.instance.curFruitIndex);
            }
        }

        // Indices 0 to 2 overwrite the inspector amounts; any other index keeps them. For example,
        // index 1 gives 12 plants, 1 fly and 2 baby worms.
        switch (SetupManager.instance.curFruitIndex) {
            case 0:
            {
                flyCount = 2;
                plantCount = 4;
                babyWormCount = 3;
            }
            break;
            case 1:
            {
                flyCount = 1;
                plantCount = 12;
                babyWormCount = 2;
            }
            break;
            case 2:
            {
                flyCount = 6;
                plantCount = 6;
                babyWormCount = 8;
            }
            break;
        }

        // The Cur counters start at zero and count only the pests that Start really spawns, so a
        // pest whose linecast misses does not have to be cleared.
        flyCountCur = 0;
        plantCountCur = 0;
        babyWormCountCur = 0;
    }

    void Start() {
		myTransform = transform;

		//instantiate plants
		if (plantCount > 0 && plantPrefab != null) {
			for (int i = 0; i < plantCount; i++) {
				float plantSearchBoxSize = 10f;
				Vector3 plantSearchStart = myTransform.position;
				// Random.insideUnitSphere.normalized is a random unit direction, so the target
				// lies 10 units away and then 12.5 lower. Its height offset is always between
				// -22.5 (direction straight down) and -2.5 (straight up), so every probe slants
				// downward.
				Vector3 plantSearchTarget = plantSearchStart + Random.insideUnitSphere.normalized * plantSearchBoxSize;
				plantSearchTarget.y -= plantSearchBoxSize * 1.25f;

				RaycastHit plantSearchHit;

				// The first layerMasksCheck surface crossed from the inside sets the spawn point.
				// When the cast hits nothing, that pest is skipped and not counted.
				if (Physics.Linecast(plantSearchStart, plantSearchTarget, out plantSearchHit, layerMasksCheck)) {
					Vector3 plantSpawnPos = plantSearchHit.point;
					// LookRotation aims local forward along the normal, and the extra 90° turn
					// about x carries the prefab's local up onto that normal, so the prefab stands
					// upright on the surface.
					Quaternion plantSpawnRot = Quaternion.LookRotation(plantSearchHit.normal) * Quaternion.Euler(90f, 0f, 0f);
					PrefabManager.instance.SpawnPrefab(plantPrefab, plantSpawnPos, plantSpawnRot);
					plantCountCur++;
				}
			}
		}
		
		//instantiate flies
		if (flyCount > 0 && flyPrefab != null) {
			for (int i = 0; i < flyCount; i++) {
				float flySearchBoxSize = 10f;
				Vector3 flySearchStart = myTransform.position;
				Vector3 flySearchTarget = flySearchStart + Random.insideUnitSphere.normalized * flySearchBoxSize;
				flySearchTarget.y -= flySearchBoxSize * 1.25f;

				RaycastHit flySearchHit;

				if (Physics.Linecast(flySearchStart, flySearchTarget, out flySearchHit, layerMasksCheck)) {
					// Flies and worms are lifted 0.0675 along the surface normal, while plants sit
					// exactly on the hit point.
					Vector3 flySpawnPos = flySearchHit.point + flySearchHit.normal * 0.0675f;
					Quaternion flySpawnRot = Quaternion.LookRotation(flySearchHit.normal) * Quaternion.Euler(90f, 0f, 0f);
					PrefabManager.instance.SpawnPrefab(flyPrefab, flySpawnPos, flySpawnRot);
					flyCountCur++;
				}
			}
		}

        //instantiate babyWorms
        if (babyWormCount > 0 && babyWormPrefab != null) {
            for (int i = 0; i < babyWormCount; i++) {
                float wormSearchBoxSize = 10f;
				Vector3 wormSearchStart = myTransform.position;
				Vector3 wormSearchTarget = wormSearchStart + Random.insideUnitSphere.normalized * wormSearchBoxSize;
				wormSearchTarget.y -= wormSearchBoxSize * 1.25f;

				RaycastHit wormSearchHit;

				if (Physics.Linecast(wormSearchStart, wormSearchTarget, out wormSearchHit, layerMasksCheck)) {
					Vector3 wormSpawnPos = wormSearchHit.point + wormSearchHit.normal * 0.0675f;
					Quaternion wormSpawnRot = Quaternion.LookRotation(wormSearchHit.normal) * Quaternion.Euler(90f, 0f, 0f);
					PrefabManager.instance.SpawnPrefab(babyWormPrefab, wormSpawnPos, wormSpawnRot);
					babyWormCountCur++;
				}
            }
        }
	}

    void Update() {
        // Because counters only count pests that were actually placed, a fruit where every
        // linecast missed is already clean on its first Update.
        clean = flyCountCur <= 0 && plantCountCur <= 0 && babyWormCountCur <= 0;

        // Both sounds play on the first clean frame only; later clean frames skip this block
        // because of playedCleanSound.
        if (clean && !playedCleanSound) {
            AudioManager.instance.PlaySound(GameManager.instance.fruitCleanSource, AudioManager.instance.fruitClean0, 0.5f, 0.6f, 0.0475f, 0.05f);
            AudioManager.instance.PlaySound(cleanTuneSource, AudioManager.instance.cleanTune0, 0.7f, 0.75f, 0.00125f, 0.0015f);

            playedCleanSound = true;
        }

        // This runs every frame while no flies remain, so UnlockAchievement is called repeatedly;
        // the check object is activated only if it is still inactive.
        if (flyCountCur <= 0) {
            if (!FruitCoreScript.instance.flyCheckObject.activeSelf) {
                FruitCoreScript.instance.flyCheckObject.SetActive(true);
            }

            AchievementHelper.UnlockAchievement("ACHIEVEMENT_FLY");
        }

        if (plantCountCur <= 0) {
            if (!FruitCoreScript.instance.plantCheckObject.activeSelf) {
                FruitCoreScript.instance.plantCheckObject.SetActive(true);
            }

            AchievementHelper.UnlockAchievement("ACHIEVEMENT_MUSHROOM");
        }

        if (babyWormCountCur <= 0) {
            if (!FruitCoreScript.instance.wormCheckObject.activeSelf) {
                FruitCoreScript.instance.wormCheckObject.SetActive(true);
            }

            AchievementHelper.UnlockAchievement("ACHIEVEMENT_WORM");
        }
    }
}
