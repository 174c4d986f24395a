/*
 * Runs the main scene through the static Play helpers and checks walking, jumping, tool use, fruit
 * loading, coin pickup, the camera, and the end and final scenes. Each test starts a new game and
 * advances a set number of frames, some with keys held. It reads counters such as Played and Count
 * before and after, so each check is a difference from the earlier value.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

// The jobs on the glass table of the main scene.
public class TableTests {

	[Fact]
	public void ArrowsWalkAlongTheCameraAndZJumpsAndLands() {
		NewGame();
		// The idle frames come before the start point is read, so the measured move comes only
		// from the held arrow.
		Frames(20);
		Vector3 start = Player.transform.position;
		Vector3 camRight = GameManager.instance.playerCamTransform.right;
		Frames(30, KeyCode.RightArrow);
		Vector3 moved = Player.transform.position - start;
		Assert.True(Vector3.Dot(moved, camRight) > 0.05f, "walked " + moved);
		// The camera's right vector has its y dropped, so a tilted camera does not count against
		// the heading; anything within 20 degrees passes.
		Assert.True(Vector3.Angle(Player.transform.forward, new Vector3(camRight.x, 0f, camRight.z)) < 20f);

		Frames(20);
		int dust = Count("dust1"), lands = Played("glassLand0");
		Frames(1, KeyCode.Z);
		float top = 0f;
		for (int i = 0; i < 40; i++) {
			Frames(1);
			// The running top is the lower bound, so this keeps the highest y seen, capped at 1:
			// heights 0.02, 0.08, 0.05 leave top at 0.08.
			top = Mathf.Clamp(Player.transform.position.y, top, 1f);
		}
		Assert.True(top > 0.03f, "jumped to " + top);
		// After 40 frames the player must be back at 0.02, to three places, with exactly one
		// landing and four more dust.
		Assert.Equal(0.02f, Player.transform.position.y, 3);
		Assert.Equal(lands + 1, Played("glassLand0"));
		Assert.Equal(dust + 4, Count("dust1"));
	}

	[Fact]
	public void CChangesToolsAndXUsesTheOneInHand() {
		NewGame();
		Frames(5);
		PlayerScript player = Player;
		Transform[] tools = { player.netTransform, player.schaarTransform, player.stofzuigerTransform };
		for (int press = 1; press <= 3; press++) {
			int bops = Played("bop0");
			ChangeTool(1);
			Assert.Equal(bops + 1, Played("bop0"));
			for (int t = 0; t < 3; t++) {
				// A tool in hand sits above -500. Press 1 gives index 1; press 3 wraps to 3 % 3 =
				// 0, the net.
				Assert.Equal(t == press % 3, tools[t].position.y > -500f);
			}
		}

		// The swing starts on the frame after X is let go, not while it is held.
		Frames(10, KeyCode.X);
		Assert.False(player.netSwing);
		int wooshes = Played("woosh0") + Played("woosh1");
		Frames(1);
		Assert.True(player.netSwing);
		Assert.Equal(wooshes + 1, Played("woosh0") + Played("woosh1"));

		// The 40 frames let the swing end before the next tool is taken.
		Frames(40);
		ChangeTool(1);
		Frames(1, KeyCode.X);
		Assert.True(player.inKnip);
		// The cut stays on for the press frame plus 18 more and is off on the next.
		Frames(18);
		Assert.True(player.inKnip);
		Frames(1);
		Assert.False(player.inKnip);

		ChangeTool(1);
		Frames(10, KeyCode.X);
		// Suction runs while X is held and stops one frame after release.
		Assert.True(player.inZuig);
		Frames(1);
		Assert.False(player.inZuig);
	}

	[Fact]
	public void JumpingPressedUnderTheMelonSticksAndLoadsTheFruitAfterTheFade() {
		NewGame();
		Frames(1);
		// Up and right for 90 frames brings the player under the melon; Z is pressed while both
		// arrows are still held.
		Frames(90, KeyCode.UpArrow, KeyCode.RightArrow);
		Frames(1, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.Z);
		Frames(10);
		Assert.True(Player.stuckToFruit);
		Assert.Equal(2, SetupManager.instance.curFruitIndex);
		// The fruit index is set at once, but the scene does not change until the fade has run.
		Assert.Equal("main", SceneManager.activeSceneName);
		Frames(80);
		Assert.Equal("fruit", SceneManager.activeSceneName);
		Assert.Equal(1, SceneManager.loadedScenes.Count(s => s == "fruit"));
	}

	[Fact]
	public void ACoinToCollectDropsLandsAndIsPickedUp() {
		NewGame();
		SetupManager.instance.coinsToCollect = 1;
		// A coin left lying is dropped again the next time the scene starts.
		for (int load = 0; load < 2; load++) {
			SceneManager.LoadScene("main");
			Frames(1);
			// Single shows that a reload never adds a second coin.
			Assert.Single(Live<CoinScript>());
		}
		int lands = Played("coinLand0") + Played("coinLand1");
		Frames(60);
		CoinScript coin = Live<CoinScript>().Single();
		Assert.Equal(0.015f, coin.transform.position.y, 3);
		Assert.Equal(lands + 1, Played("coinLand0") + Played("coinLand1"));
		Assert.True(Played("glassTap0") > 0);

		// Putting the player 0.005 above the coin is enough to pick it up within two frames.
		Player.transform.position = coin.transform.position + new Vector3(0f, 0.005f, 0f);
		Frames(2);
		Assert.Empty(Live<CoinScript>());
		Assert.Equal(0, SetupManager.instance.coinsToCollect);
		Assert.Equal(1, SetupManager.instance.coinsCollected);
		Assert.Equal(1, Reported("ACHIEVEMENT_COIN"));
		Assert.Equal(1, Played("coinGrab0"));
	}

	[Fact]
	public void TheCameraFollowsThePlayer() {
		NewGame();
		Frames(60);
		Vector3 camStart = GameManager.instance.playerCamTransform.position;
		Player.transform.position += new Vector3(0.3f, 0f, 0f);
		Frames(60);
		// The camera must shift by the same 0.3 in x, within 0.01.
		Assert.InRange(GameManager.instance.playerCamTransform.position.x - camStart.x, 0.29f, 0.31f);
		Vector3 camForward = GameManager.instance.playerCamTransform.forward;
		Assert.True(Vector3.Angle(GameManager.instance.backgroundTransform.forward, new Vector3(camForward.x, 0f, camForward.z)) < 1f);
	}

	[Fact]
	public void HeadPlantAndEndCoinMoveByThemselves() {
		NewGame(isEnd: true);
		HeadScript head = Live<HeadScript>().Single();
		Transform plant = Live<PlantScript>().Single().transform, coin = Live<CoinEndScript>().Single().transform;
		Quaternion headRot = head.transform.rotation, plantRot = plant.rotation, coinRot = coin.rotation;
		Vector3 coinPos = coin.position;
		float eyeLeast = 1f;
		for (int i = 0; i < 330; i++) {
			Frames(1);
			// With the running least as the upper bound, this keeps the smallest eye scale seen
			// over the 330 frames.
			eyeLeast = Mathf.Clamp(head.eyeContainer.Find("eyeL").localScale.y, 0f, eyeLeast);
		}
		Assert.InRange(eyeLeast, 0.26f, 0.3f);
		// A negative dot means the head's forward points away from the player.
		Assert.True(Vector3.Dot(head.transform.forward, Player.transform.position - head.transform.position) < 0f, "faces away");
		Assert.NotEqual(headRot, head.transform.rotation);
		Assert.NotEqual(plantRot, plant.rotation);
		Assert.NotEqual(coinRot, coin.rotation);
		Assert.NotEqual(coinPos, coin.position);
	}

	[Fact]
	public void InTheEndThePlayerSpinsAndIgnoresKeys() {
		NewGame(isEnd: true);
		Frames(20);
		Quaternion rot = Player.transform.rotation;
		Vector3 pos = Player.transform.position;
		int bops = Played("bop0");
		ChangeTool(1);
		Frames(30, KeyCode.LeftArrow);
		// No bop means the tool change was ignored.
		Assert.Equal(bops, Played("bop0"));
		Assert.Equal(pos.x, Player.transform.position.x, 4);
		Assert.Equal(pos.z, Player.transform.position.z, 4);
		Assert.NotEqual(rot, Player.transform.rotation);
	}

	[Fact]
	public void InTheFinalThePlayerPosesAndTheCameraPans() {
		NewGame(isFinal: true);
		Frames(30);
		Quaternion camRot = GameManager.instance.playerCamTransform.rotation;
		Frames(30);
		Assert.NotEqual(camRot, GameManager.instance.playerCamTransform.rotation);
		// Both children named legO are taken, and their second points stand for the feet.
		LineRenderer[] legs = Player.transform.Cast<Transform>().Where(t => t.gameObject.name == "legO").Select(t => t.GetComponent<LineRenderer>()).ToArray();
		float feetApart = Vector3.Distance(legs[0].GetPosition(1), legs[1].GetPosition(1));
		Assert.Equal(0.05f, feetApart, 3);
	}
}
