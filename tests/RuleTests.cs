/*
 * Tests of the game's rules, driven through the Play helpers. Most tests reset the shared world
 * with NewGame or Fruit, run frames with keys held, then read live objects, played clips or player
 * fields. The last test calls the BasicFunctions math directly, with no scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

// The rules and branches that the jobs rest on.
public class RuleTests {

	[Theory]
	[InlineData(1, 12, 1, 2)]
	[InlineData(2, 6, 6, 8)]
	[InlineData(5, 0, 0, 0)]
	public void EachFruitIndexShowsOnlyItsFruitWithItsPests(int index, int weeds, int flies, int worms) {
		Fruit(index);
		AppleContainer fruit = AppleContainer.instance;
		// Only the fruit at the index stays active; index 1 gives false, true, false, and index 5
		// matches none of the three, so no fruit shows and no pests spawn.
		Assert.Equal(Enumerable.Range(0, 3).Select(i => i == index), fruit.fruitObjects.Select(f => f.activeSelf));
		Assert.Equal(new[] { weeds, flies, worms }, new[] { fruit.plantCountCur, fruit.flyCountCur, fruit.babyWormCountCur });
		// The container's counters must agree with the pests actually alive in the scene.
		Assert.Equal(new[] { weeds, flies, worms }, new[] { Live<FruitPlantScript>().Count, Live<FlyScript>().Count, Live<BabyWormScript>().Count });
	}

	[Fact]
	public void AFruitIsCleanOnceThePestsThatFoundItsSurfaceAreCleared() {
		NewGame();
		SceneManager.LoadScene("fruit");
		// The apple sits below the container's centre, so some casts from the centre miss it.
		AppleContainer fruit = Live<AppleContainer>().Single();
		fruit.fruitObjects[0].transform.localPosition = new Vector3(0f, -0.2f, 0f);
		// This first frame does the spawning, so it sees the moved apple.
		Frames(1);
		int spawned = Live<FruitPlantScript>().Count + Live<FlyScript>().Count + Live<BabyWormScript>().Count;
		Assert.InRange(spawned, 1, 8);
		Assert.Equal(spawned, fruit.plantCountCur + fruit.flyCountCur + fruit.babyWormCountCur);
		ClearAllPests();
		Assert.True(fruit.clean);
	}

	[Fact]
	public void AWormsPartsHopInTurn() {
		Fruit(1);
		BabyWormScript worm = Live<BabyWormScript>().First();
		List<string> takeoffs = new List<string>();
		bool topUp = false, bottomUp = false;
		for (int i = 0; i < 300; i++) {
			Frames(1);
			// A part counts as up once it is more than 0.0045 beyond the fruit's radius; only
			// down-to-up changes are recorded as takeoffs.
			bool top = worm.topTransform.position.magnitude > Scenes.fruitRadius + 0.0045f, bottom = worm.bottomTransform.position.magnitude > Scenes.fruitRadius + 0.0045f;
			if (top && !topUp) {
				takeoffs.Add("top");
			}
			if (bottom && !bottomUp) {
				takeoffs.Add("bottom");
			}
			topUp = top;
			bottomUp = bottom;
		}
		Assert.True(takeoffs.Count >= 6, string.Join(" ", takeoffs));
		for (int i = 1; i < takeoffs.Count; i++) {
			// No part takes off twice in a row, so top and bottom alternate.
			Assert.NotEqual(takeoffs[i - 1], takeoffs[i]);
		}
	}

	[Fact]
	public void TheScissorsTakeNoNewCutUntilTheLastEnded() {
		NewGame();
		ChangeTool(1);
		Frames(1, KeyCode.X);
		Frames(9);
		int snips = Played("schaar0") + Played("schaar1");
		Frames(1, KeyCode.X);
		// A second X ten frames into the cut plays no new snip.
		Assert.Equal(snips, Played("schaar0") + Played("schaar1"));
		Frames(8);
		Assert.True(Player.inKnip);
		// The cut lasts twenty frames from its press: 1 + 9 + 1 + 8 frames still cutting, and it
		// ends on the next.
		Frames(1);
		Assert.False(Player.inKnip);
	}

	[Fact]
	public void SpringRangeAndCornerCuttingRulesHold() {
		Vector3 cur = Vector3.zero, add = Vector3.zero, target = new Vector3(0.1f, -0.2f, 0.05f);
		for (int i = 0; i < 300; i++) {
			add = BasicFunctions.SpringVector(add, cur, target, 0f, 0.1f, 0.5f, 0.925f);
			cur += add;
		}
		Assert.True(Vector3.Distance(cur, target) < 1e-4f);

		// The hat's push: 0.075 at zero distance, held within the range beyond its ends.
		Assert.Equal(0.075f, BasicFunctions.ConvertRange(0f, 0f, 0.075f, 0.075f, 0f), 5);
		Assert.Equal(0.0375f, BasicFunctions.ConvertRange(0.0375f, 0f, 0.075f, 0.075f, 0f), 5);
		// Inputs outside 0 to 0.075 are clamped to the output's ends.
		Assert.Equal(0f, BasicFunctions.ConvertRange(1f, 0f, 0.075f, 0.075f, 0f));
		Assert.Equal(0.075f, BasicFunctions.ConvertRange(-1f, 0f, 0.075f, 0.075f, 0f));

		Vector3[] points = { Vector3.zero, Vector3.up, new Vector3(1f, 1f, 0f) };
		Vector3[] cut = BasicFunctions.Chaikin(points);
		// Each segment is replaced by its quarter and three-quarter points, and both endpoints are
		// kept.
		Assert.Equal(new[] { points[0], new Vector3(0f, 0.25f, 0f), new Vector3(0f, 0.75f, 0f), new Vector3(0.25f, 1f, 0f), new Vector3(0.75f, 1f, 0f), points[2] }, cut);
	}
}
