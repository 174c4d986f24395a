// Does the engine's part: builds the scenes "main" and "fruit" in code from blank placeholders
// (plain colliders, empty objects, clips that have only a name), with the inspector values that
// the scripts need. The tests build their scenes through these same builders.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {

	/// <summary>
	/// Layer numbers for the colliders; a mask is 1 shifted by the layer, so fruitLayer 9 gives 512
	/// and tableLayer 0 gives 1. The table below is given no layer, so tableLayer matches it only
	/// while a new object's layer is 0.
	/// </summary>
	public const int tableLayer = 0, playerLayer = 8, fruitLayer = 9, bodyLayer = 10;

	/// <summary>
	/// Radius of each fruit sphere in the "fruit" scene; BuildFruit also places the player from it.
	/// </summary>
	public const float fruitRadius = 0.15f;

	/// <summary>
	/// Kept from NewGame so that BuildMain can read isEnd and isFinal at each later load of "main".
	/// </summary>
	static SetupManager setup;

	// SetupManager is made once, before the first scene, and stays.
	public static void NewGame(bool isEnd, bool isFinal) {
		// Clearing first lets a new game start from the same state, the random seed included, so
		// runs repeat.
		PlayerLoop.Clear();
		// Set before the LoadScene below, so that the builder is in place when the first scene
		// loads.
		SceneManager.sceneBuilder = Build;
		setup = new GameObject("setupManager").AddComponent<SetupManager>();
		// Set after AddComponent; SetupManager's Awake resets only fruitCleaned and firstTime, so
		// these two flags hold.
		setup.isEnd = isEnd;
		setup.isFinal = isFinal;
		Object.DontDestroyOnLoad(setup);
		SceneManager.LoadScene("main");
	}

	/// <summary>
	/// Any name other than "main" or "fruit" builds nothing.
	/// </summary>
	static void Build(string sceneName) {
		if (sceneName == "main") {
			BuildMain();
		} else if (sceneName == "fruit") {
			BuildFruit();
		}
	}

	static GameObject Make(string name, Transform parent, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>
	/// Marks the object as a template to copy; GameManager spawns coins from one through
	/// PrefabManager.SpawnPrefab.
	/// </summary>
	static GameObject Prefab(string name) {
		GameObject go = new GameObject(name);
		go.isPrefab = true;
		return go;
	}

	static SphereCollider Sphere(GameObject go, float radius, int layer) {
		go.layer = layer;
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		return sphere;
	}

	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	/// <summary>
	/// Numbers the names from 0: Clips("coinLand", 2) gives coinLand0 and coinLand1.
	/// </summary>
	static AudioClip[] Clips(string name, int count) {
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			clips[i] = Clip(name + i);
		}
		return clips;
	}

	/// <summary>
	/// Both scenes call this, so each load makes its own AudioManager, PrefabManager and
	/// GameManager, and their Awake points each instance at the new ones.
	/// </summary>
	static GameManager BuildManagers() {
		AudioManager audio = new GameObject("audioManager").AddComponent<AudioManager>();
		audio.fruitClean0 = Clip("fruitClean0");
		audio.cleanTune0 = Clip("cleanTune0");
		audio.pop0 = Clip("pop0");
		audio.coinGrab0 = Clip("coinGrab0");
		audio.flyCatch0 = Clip("flyCatch0");
		audio.bop0 = Clip("bop0");
		audio.stofzuigerLoop0 = Clip("stofzuigerLoop0");
		audio.coinLand0 = Clips("coinLand", 2);
		audio.glassTapClips0 = Clips("glassTap", 3);
		audio.glassLandClips0 = Clips("glassLand", 1);
		audio.fruitTapClips0 = Clips("fruitTap", 3);
		audio.woosh0 = Clips("woosh", 2);
		audio.schaar0 = Clips("schaar", 2);

		PrefabManager prefabs = new GameObject("prefabManager").AddComponent<PrefabManager>();
		// Four entries, one for each slot that PrefabManager's field comment names.
		prefabs.dustParticles0 = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			prefabs.dustParticles0[i] = Prefab("dust" + i);
		}

		GameObject gameO = new GameObject("gameManager");
		GameManager game = gameO.AddComponent<GameManager>();
		// On the same object as GameManager; Escape's quit fade runs through it.
		game.globalTransition = gameO.AddComponent<TransitionScript>();
		game.backgroundTransform = new GameObject("background").transform;
		return game;
	}

	/// <summary>
	/// groundLayer feeds collideLayerMask: tableLayer gives mask 1 on the table, fruitLayer gives
	/// 512 on the fruit. The tools are made at the origin with no parent.
	/// </summary>
	static PlayerScript BuildPlayer(Vector3 position, bool inApple, int groundLayer) {
		GameObject playerO = Make("player", null, position);
		PlayerScript player = playerO.AddComponent<PlayerScript>();
		Make("head", playerO.transform, new Vector3(0f, 0.03f, 0f));
		Rigidbody body = playerO.AddComponent<Rigidbody>();
		// Light enough that the jump's impulses lift it; on the fruit its pull is weaker than gravity.
		body.mass = inApple ? 0.1f : 0.02f;
		body.useGravity = !inApple;
		// A sphere of radius 0.02 on playerLayer, which is in neither of the player's masks.
		Sphere(playerO, 0.02f, playerLayer);
		player.inApple = inApple;
		player.skinMatUse = new Material();
		player.collideLayerMask = 1 << groundLayer;
		player.appleLayerMask = 1 << fruitLayer;

		player.netTransform = Make("net", null, Vector3.zero).transform;
		Make("netNet", Make("content", player.netTransform, Vector3.zero).transform, Vector3.zero);
		player.netLine = new GameObject("netLine").AddComponent<LineRenderer>();

		player.schaarTransform = Make("schaar", null, Vector3.zero).transform;
		player.schaarBladePartTransforms = new Transform[2];
		player.schaarHandPivotTransforms = new Transform[2];
		for (int i = 0; i < 2; i++) {
			float side = i == 0 ? 1f : -1f;
			player.schaarBladePartTransforms[i] = Make("blade" + i, player.schaarTransform, Vector3.zero).transform;
			// side is +1 for i = 0 and -1 for i = 1, so the two hand pivots sit at x = 0.005 and x
			// = -0.005, both 0.01 back in z.
			player.schaarHandPivotTransforms[i] = Make("handPivot" + i, player.schaarTransform, new Vector3(0.005f * side, 0f, -0.01f)).transform;
		}

		player.stofzuigerTransform = Make("stofzuiger", null, Vector3.zero).transform;
		Make("tip", player.stofzuigerTransform, new Vector3(0f, 0f, 0.02f));
		player.stofzuigerLine = new GameObject("stofzuigerLine").AddComponent<LineRenderer>();
		player.stofzuigerParticleSystem = new GameObject("stofzuigerParticles").AddComponent<ParticleSystem>();
		player.stofzuigerParticleSystem.emissionRate = 40f;
		return player;
	}

	static CameraScript BuildCamera(PlayerScript player, Vector3 position) {
		GameObject camO = Make("camera", null, position);
		camO.AddComponent<Camera>();
		CameraScript cam = camO.AddComponent<CameraScript>();
		cam.playerFollow = player;
		// With no player the camera also has no target.
		cam.target = player == null ? null : player.transform;
		cam.DistanceAway = 0.25f;
		cam.DistanceUp = 0.15f;
		return cam;
	}

	static void BuildMain() {
		GameManager game = BuildManagers();
		// GameManager scatters each coin by up to 0.05 in x and z around this point, 0.3 above the
		// table top.
		game.coinDropPos = new Vector3(0f, 0.3f, 0f);
		GameObject coin = Prefab("coin");
		coin.AddComponent<CoinScript>();
		coin.AddComponent<Rigidbody>();
		// Coins are spheres of radius 0.015 on bodyLayer.
		Sphere(coin, 0.015f, bodyLayer);
		game.coinPrefab = coin;

		// The box's centre is at -0.1 and it is 0.2 high, so its top is at y = 0; it spans x and z
		// from -1 to 1.
		BoxCollider table = Make("glassTable", null, new Vector3(0f, -0.1f, 0f)).AddComponent<BoxCollider>();
		table.size = new Vector3(2f, 0.2f, 2f);

		string[] fruitTags = { "apple", "orange", "melon" };
		// The camera stands on the player's far side from the fruits, so that it frames them together.
		Vector3[] fruitPositions = { new Vector3(0.35f, 0.06f, -0.3f), new Vector3(0f, 0.07f, -0.4f), new Vector3(-0.35f, 0.1f, -0.3f) };
		game.fruitTransforms = new Transform[3];
		for (int i = 0; i < 3; i++) {
			GameObject fruitO = Make(fruitTags[i], null, fruitPositions[i]);
			fruitO.tag = fruitTags[i];
			// Each radius equals that fruit's height, so the sphere's bottom touches the table
			// top: the apple at y 0.06 with radius 0.06 reaches down to 0.
			Sphere(fruitO, fruitPositions[i].y, fruitLayer);
			game.fruitTransforms[i] = fruitO.transform;
		}

		// At y 0.02 the player's 0.02 sphere rests on the table top.
		PlayerScript player = BuildPlayer(new Vector3(0f, 0.02f, 0.2f), false, tableLayer);
		// While isFinal the camera follows no player, so that its final pan shows.
		BuildCamera(setup.isFinal ? null : player, new Vector3(0f, 0.3f, 0.6f));

		// The two eyes sit 0.03 to each side inside the eye container.
		HeadScript head = Make("head", null, new Vector3(0.6f, 0.3f, -0.8f)).AddComponent<HeadScript>();
		head.mouthTransform = Make("mouth", head.transform, new Vector3(0f, -0.05f, 0.1f)).transform;
		head.noseTransform = Make("nose", head.transform, new Vector3(0f, 0f, 0.1f)).transform;
		head.eyeContainer = Make("eyes", head.transform, new Vector3(0f, 0.05f, 0.1f)).transform;
		Make("eyeL", head.eyeContainer, new Vector3(-0.03f, 0f, 0f));
		Make("eyeR", head.eyeContainer, new Vector3(0.03f, 0f, 0f));

		Make("plant", null, new Vector3(-0.6f, 0f, -0.6f)).AddComponent<PlantScript>();

		// The end coin exists only when the game was started with isEnd.
		if (setup.isEnd) {
			Make("coinEnd", null, new Vector3(0f, 0.1f, 0f)).AddComponent<CoinEndScript>();
		}
	}

	/// <summary>
	/// All three fruit spheres share the origin and fruitRadius, and only the weed, fly and worm
	/// prefabs are spawned from.
	/// </summary>
	static void BuildFruit() {
		BuildManagers();

		GameObject fruitO = Make("fruit", null, Vector3.zero);
		AppleContainer fruit = fruitO.AddComponent<AppleContainer>();
		// 1 << fruitLayer is 512, the same mask the player and worm use here.
		fruit.layerMasksCheck = 1 << fruitLayer;
		fruit.fruitObjects = new GameObject[3];
		string[] fruitNames = { "apple", "orange", "melon" };
		for (int i = 0; i < 3; i++) {
			fruit.fruitObjects[i] = Make(fruitNames[i], fruitO.transform, Vector3.zero);
			Sphere(fruit.fruitObjects[i], fruitRadius, fruitLayer);
		}

		// The weed's top sits 0.03 above its base.
		GameObject weed = Prefab("weed");
		weed.AddComponent<FruitPlantScript>();
		Make("base", weed.transform, Vector3.zero);
		Make("top", weed.transform, new Vector3(0f, 0.03f, 0f));
		Make("line", weed.transform, Vector3.zero).AddComponent<LineRenderer>();
		fruit.plantPrefab = weed;

		GameObject fly = Prefab("fly");
		fly.AddComponent<FlyScript>();
		Transform wings = Make("wings", Make("base", fly.transform, Vector3.zero).transform, Vector3.zero).transform;
		Make("wingL", wings, new Vector3(-0.005f, 0f, 0f));
		Make("wingR", wings, new Vector3(0.005f, 0f, 0f));
		fruit.flyPrefab = fly;

		GameObject worm = Prefab("babyWorm");
		BabyWormScript wormScript = worm.AddComponent<BabyWormScript>();
		wormScript.collideLayerMask = 1 << fruitLayer;
		wormScript.lineMat = new Material();
		// The top part sits at z 0.008 and the bottom at -0.008; each is a 0.004 sphere with mass
		// 2 and no gravity, on bodyLayer rather than the fruitLayer in the worm's mask.
		for (int i = 0; i < 2; i++) {
			GameObject part = Make(i == 0 ? "top" : "bottom", worm.transform, new Vector3(0f, 0f, i == 0 ? 0.008f : -0.008f));
			part.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);
			Rigidbody partBody = part.AddComponent<Rigidbody>();
			partBody.mass = 2f;
			partBody.useGravity = false;
			Sphere(part, 0.004f, bodyLayer);
		}
		wormScript.myFace = Make("face", worm.transform, Vector3.zero).transform;
		fruit.babyWormPrefab = worm;

		FruitCoreScript core = BuildCore();

		// y is 0.15 + 0.021 = 0.171, so the player's 0.02 sphere starts 0.001 above the fruit's
		// surface.
		PlayerScript player = BuildPlayer(new Vector3(0f, fruitRadius + 0.021f, -0.01f), true, fruitLayer);
		CameraScript cam = BuildCamera(player, new Vector3(0f, 0.5f, -0.5f));
		// Set after BuildCamera, which leaves these fields empty.
		cam.fruitCore = core.transform;
		cam.maskA = Make("maskA", null, Vector3.zero).transform;
	}

	/// <summary>
	/// The face hangs under "top", 0.05 above the core; its eyes sit 0.01 to either side.
	/// </summary>
	static FruitCoreScript BuildCore() {
		GameObject coreO = Make("fruitCore", null, Vector3.zero);
		FruitCoreScript core = coreO.AddComponent<FruitCoreScript>();
		Make("base", coreO.transform, Vector3.zero);
		Transform face = Make("face", Make("top", coreO.transform, new Vector3(0f, 0.05f, 0f)).transform, Vector3.zero).transform;
		core.eyeContainer = Make("eyes", face, new Vector3(0f, 0.01f, 0.02f)).transform;
		Make("eyeL", core.eyeContainer, new Vector3(-0.01f, 0f, 0f));
		Make("eyeR", core.eyeContainer, new Vector3(0.01f, 0f, 0f));
		core.mouthNormal = Make("mouthNormal", face, Vector3.zero);
		core.mouthShook = Make("mouthShook", face, Vector3.zero);
		core.mouthHappy = Make("mouthHappy", face, Vector3.zero);
		core.tearSystems = new ParticleSystem[] { Make("tears", face, Vector3.zero).AddComponent<ParticleSystem>() };
		core.tearSystems[0].emissionRate = 10f;

		GameObject canvas = new GameObject("canvas");
		core.canvasRect = canvas.AddComponent<RectTransform>();
		// A 1920 by 1080 canvas, against which the task boxes below are placed.
		core.canvasRect.sizeDelta = new Vector2(1920f, 1080f);
		GameObject text = Make("text", canvas.transform, Vector3.zero);
		core.textTransform = text.AddComponent<RectTransform>();
		core.textText = text.AddComponent<Text>();
		core.textRawImage = Make("textImage", text.transform, Vector3.zero).AddComponent<RawImage>();

		core.bottomRectTransforms = new RectTransform[3];
		Text[] counters = new Text[3];
		GameObject[] checks = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			// The three task boxes sit at x = -200, 0 and 200, all at y = -480.
			GameObject rect = Make("task" + i, canvas.transform, new Vector3(-200f + 200f * i, -480f, 0f));
			core.bottomRectTransforms[i] = rect.AddComponent<RectTransform>();
			counters[i] = Make("count", rect.transform, Vector3.zero).AddComponent<Text>();
			checks[i] = Make("check", rect.transform, Vector3.zero);
		}
		// Index 0 is flies, 1 weeds and 2 worms; Program reads these texts and checks by that
		// order.
		core.flyTextText = counters[0];
		core.plantTextText = counters[1];
		core.wormTextText = counters[2];
		core.flyCheckObject = checks[0];
		core.plantCheckObject = checks[1];
		core.wormCheckObject = checks[2];
		return core;
	}
}
