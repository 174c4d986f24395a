/*
 * Runs the fruit scenes frame by frame, with keys held or not, and checks the pests, the player,
 * the task bar, the creature's words, the camera mask and quitting. Each test sets up with Fruit
 * and an index, advances the loop with Frames, and then reads the scripts' instances, the live
 * objects, and the lists of played sounds and reported achievements. Every frame adds 0.02 seconds
 * of game time, so 60 frames are 1.2 seconds. Tangent supplies a direction across the fruit's
 * surface at a point, which StandOnFruit is given as the second argument.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

// The jobs on the fruit: its pests, the creature, the task bar, the camera's mask and quitting.
public class FruitTests {

	/// <summary>
	/// Crossing with Vector3.right gives a vector at right angles to the normal: a normal of
	/// (0,1,0) gives (0,0,-1). A normal parallel to the x axis gives a zero cross product, and so a
	/// zero tangent.
	/// </summary>
	static Vector3 Tangent(Vector3 normal) { return Vector3.Cross(normal, Vector3.right).normalized; }

	[Fact]
	public void TheAppleShowsAloneWithItsPestsOnTheSurfaceAndHoldsThePlayer() {
		Fruit(0);
		Assert.Equal(new[] { true, false, false }, AppleContainer.instance.fruitObjects.Select(f => f.activeSelf));
		// The apple starts with 4 weeds, 2 flies and 3 worms.
		Assert.Equal(4, Live<FruitPlantScript>().Count);
		Assert.Equal(2, Live<FlyScript>().Count);
		Assert.Equal(3, Live<BabyWormScript>().Count);
		Assert.All(Live<FruitPlantScript>(), w => Assert.Equal(Scenes.fruitRadius, w.transform.position.magnitude, 3));
		// The flies sit 0.0675 above the surface, checked to 2 decimal places.
		Assert.All(Live<FlyScript>(), f => Assert.Equal(Scenes.fruitRadius + 0.0675f, f.transform.position.magnitude, 2));

		// The flies bob and flap by themselves.
		Transform fly = Live<FlyScript>()[0].transform, wing = fly.Find("base").Find("wings").Find("wingL");
		Vector3 flyStart = fly.position;
		Quaternion wingStart = wing.localRotation;
		Vector3 start = Player.transform.position;
		Frames(60, KeyCode.UpArrow);
		Assert.NotEqual(flyStart, fly.position);
		Assert.NotEqual(wingStart, wing.localRotation);
		Assert.True(Vector3.Distance(start, Player.transform.position) > 0.03f);
		// The player keeps 0.02 above the surface while walking, and its up direction stays within
		// 10 degrees of the outward radius.
		Assert.Equal(Scenes.fruitRadius + 0.02f, Player.transform.position.magnitude, 2);
		Assert.True(Vector3.Angle(Player.transform.up, Player.transform.position) < 10f);
	}

	[Fact]
	public void WithNoKeyHeldThePlayerStaysWhereItStoppedOnTheFruit() {
		Fruit(1);
		KeyCode[][] walk = { new[] { KeyCode.UpArrow }, new[] { KeyCode.RightArrow }, new[] { KeyCode.DownArrow, KeyCode.LeftArrow },
			new[] { KeyCode.UpArrow, KeyCode.RightArrow }, new[] { KeyCode.LeftArrow } };
		foreach (KeyCode[] keys in walk) {
			// Five legs of 100 frames, 2 seconds each, including two diagonal pairs of keys.
			Frames(100, keys);
		}
		// The walk eases out first.
		Frames(20);
		Vector3 stopped = Player.transform.position;
		float farthest = 0f;
		for (int i = 0; i < 200; i++) {
			Frames(1);
			// The clamp keeps the largest distance seen so far, capped at 1: with farthest at
			// 0.0004, a new distance of 0.0002 still gives 0.0004.
			farthest = Mathf.Clamp(Vector3.Distance(stopped, Player.transform.position), farthest, 1f);
		}
		Assert.True(farthest < 0.001f, "slid " + farthest);
	}

	[Fact]
	public void SwingingTheNetAtAFlyCatchesIt() {
		// The orange has a single fly.
		Fruit(1);
		FlyScript fly = Live<FlyScript>().Single();
		StandOnFruit(fly.transform.position, Tangent(fly.transform.position));
		Frames(10, KeyCode.X);
		Assert.Single(Live<FlyScript>());
		int dust = Count("dust3");
		Frames(20);
		Assert.Empty(Live<FlyScript>());
		Assert.Equal(0, AppleContainer.instance.flyCountCur);
		Assert.Equal(dust + 1, Count("dust3"));
		Assert.Equal(1, Played("flyCatch0"));
		Assert.Equal(1, Played("pop0"));
	}

	[Fact]
	public void SnippingAtAWeedsStalkCutsItsTop() {
		Fruit(0);
		FruitPlantScript weed = Live<FruitPlantScript>().First();
		Vector3 normal = weed.transform.position.normalized, along = Tangent(normal);
		ChangeTool(1);
		// The player stands 0.035 back from the weed along the tangent and faces the weed.
		StandOnFruit((weed.transform.position - along * 0.035f).normalized, along);
		Frames(5);
		Frames(10, KeyCode.X);
		Assert.Null(weed.transform.Find("top"));
		Assert.Null(weed.transform.Find("line"));
		Assert.Equal(3, AppleContainer.instance.plantCountCur);
	}

	[Fact]
	public void WormsHopByThemselvesAndTheVacuumPullsOneInWhole() {
		Fruit(0);
		Frames(20);
		Vector3[] wormStarts = Live<BabyWormScript>().Select(w => w.topTransform.position).ToArray();
		Frames(300);
		Assert.All(Live<BabyWormScript>(), (w, i) => Assert.True(Vector3.Distance(wormStarts[i], w.topTransform.position) > 0.02f));
		// The worm that stands furthest from the others.
		BabyWormScript worm = Live<BabyWormScript>().OrderBy(w => -Live<BabyWormScript>().Where(o => o != w).Min(o => Vector3.Distance(o.topTransform.position, w.topTransform.position))).First();

		ChangeTool(2);
		StandOnFruit(worm.topTransform.position, Tangent(worm.topTransform.position));
		Transform top = worm.topTransform, bottom = worm.bottomTransform;
		Frames(60, KeyCode.X);
		Assert.Equal(2, Live<BabyWormScript>().Count);
		Assert.Equal(2, AppleContainer.instance.babyWormCountCur);
		// Destroyed objects compare equal to null, so both parts must have been destroyed.
		Assert.True(top == null && bottom == null, "a part stayed behind");
	}

	[Fact]
	public void TheTaskBarSlidesInCountsDownAndChecksOff() {
		Fruit(0);
		FruitCoreScript core = FruitCoreScript.instance;
		// 290 frames are 5.8 seconds; by then the bar is near -680, and 160 frames later it is
		// near -480.
		Frames(290);
		Assert.InRange(core.bottomRectTransforms[0].localPosition.y, -682f, -678f);
		Frames(160);
		Assert.InRange(core.bottomRectTransforms[0].localPosition.y, -485f, -475f);
		Assert.Equal("2", core.flyTextText.text);
		Assert.Equal("4", core.plantTextText.text);
		Assert.False(core.flyCheckObject.activeSelf);

		foreach (FlyScript fly in Live<FlyScript>()) {
			// Catch is called directly, without the net.
			fly.Catch();
		}
		Frames(30);
		Assert.Equal("", core.flyTextText.text);
		Assert.True(core.flyCheckObject.activeSelf);
		Assert.False(core.plantCheckObject.activeSelf);
		Assert.Equal(1, Reported("ACHIEVEMENT_FLY"));
		Assert.Equal(0, Reported("ACHIEVEMENT_MUSHROOM"));
	}

	[Fact]
	public void TheCreatureAsksForHelpThenThanksAndSendsThePlayerBack() {
		Fruit(0);
		FruitCoreScript core = FruitCoreScript.instance;
		// The words are still empty at 2.36 seconds and appear by 2.44 seconds.
		Frames(118);
		Assert.Equal("", core.textText.text);
		Frames(4);
		Assert.Equal("please help", core.textText.text);
		Assert.True(core.mouthShook.activeSelf);

		ClearAllPests();
		Assert.True(AppleContainer.instance.clean);
		Frames(170);
		Assert.Equal("thank you", core.textText.text);
		Assert.True(core.mouthHappy.activeSelf);
		Assert.Equal(1, Played("fruitClean0"));
		Assert.Equal(1, Played("cleanTune0"));
		// A scene load asked for during a frame runs at that frame's end, so "main" is the active
		// scene once these frames have run.
		Frames(200);
		Assert.Equal("main", SceneManager.activeSceneName);
		SetupManager setup = SetupManager.instance;
		Assert.Equal(new[] { true, false, false }, setup.fruitCleaned);
		Assert.Equal(1, setup.coinsToCollect);
		Assert.True(setup.justCleaned);
		Assert.False(setup.firstTime);
		Assert.Equal(1, Reported("ACHIEVEMENT_APPLE"));
		Assert.Single(Live<CoinScript>());
	}

	[Fact]
	public void TheMaskFramesThePlayerThenPlayerAndCoreThenWidens() {
		Fruit(0);
		CameraScript cam = GameManager.instance.cameraScript;
		for (int i = 0; i < 200; i++) {
			// The player is pinned at the same point before every frame, so it does not move for
			// those 4 seconds.
			Player.transform.position = new Vector3(0f, 0.5f, 0f);
			Frames(1);
		}
		Assert.False(cam.focusOnCore);
		Assert.Equal(1.25f, cam.maskScaleFacCur, 2);
		Frames(200);
		Assert.True(cam.focusOnCore);
		Assert.Equal(2f, cam.maskScaleFacCur, 1);
		Assert.Equal(Vector3.one * cam.maskScaleFacCur, cam.maskA.localScale);
		ClearAllPests();
		Frames(100);
		Assert.True(cam.maskScaleFacCur > 4f);
	}

	[Fact]
	public void EscapeHidesTheCreaturesWordsAndQuitsAfterTheFade() {
		Fruit(0);
		FruitCoreScript core = FruitCoreScript.instance;
		Frames(130);
		Assert.Equal("please help", core.textText.text);
		Frames(1, KeyCode.Escape);
		Assert.True(GameManager.instance.quitTriggered);
		Assert.Equal("", core.textText.text);
		Assert.False(core.textRawImage.enabled);
		Assert.Equal("", core.flyTextText.text);
		Frames(1);
		Assert.True(core.bottomRectTransforms[0].localPosition.y < -1400f);
		// The game has not quit 21 frames after Escape, and it has quit after 81.
		Frames(20);
		Assert.False(Application.hasQuit);
		Frames(60);
		Assert.True(Application.hasQuit);
	}
}
