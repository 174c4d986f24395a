using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one world for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the example does: its scene builders, keys held through Input, frames run.
static class Play {

	public static void NewGame(bool isEnd = false, bool isFinal = false) {
		// A new game process would start with nothing unlocked.
		typeof(AchievementHelper).GetField("unlockedIds", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<string>());
		Scenes.NewGame(isEnd, isFinal);
		Frames(1);
	}

	public static void Fruit(int fruitIndex) {
		NewGame();
		SetupManager.instance.curFruitIndex = fruitIndex;
		SceneManager.LoadScene("fruit");
		Frames(1);
	}

	// Holds the keys for that many frames; the next frame sees them let go.
	public static void Frames(int count, params KeyCode[] keys) {
		Input.held.UnionWith(keys);
		for (int i = 0; i < count; i++) {
			PlayerLoop.RunFrame();
		}
		Input.held.Clear();
	}

	public static List<T> Live<T>() where T : Component {
		return PlayerLoop.objects.Where(o => !o.isPrefab && o.GetComponent<T>() != null).Select(o => o.GetComponent<T>()).ToList();
	}

	public static int Count(string objectName) { return PlayerLoop.objects.Count(o => o.name == objectName && !o.isPrefab); }

	public static int Played(string clip) { return AudioSource.played.Count(c => c == clip); }

	public static int Reported(string id) { return Social.reported.Count(r => r == id); }

	public static PlayerScript Player { get { return GameManager.instance.playerScript; } }

	// Stands the player on the fruit where its surface faces that way, looking along forward.
	public static void StandOnFruit(Vector3 normal, Vector3 forward) {
		normal = normal.normalized;
		Player.transform.position = normal * (Scenes.fruitRadius + 0.02f);
		Player.transform.rotation = Quaternion.LookRotation(forward - Vector3.Dot(forward, normal) * normal, normal);
		Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public static void ChangeTool(int presses) {
		for (int i = 0; i < presses; i++) {
			Frames(1, KeyCode.C);
			Frames(1);
		}
	}

	public static void ClearAllPests() {
		foreach (FlyScript fly in Live<FlyScript>()) {
			fly.Catch();
		}
		foreach (FruitPlantScript weed in Live<FruitPlantScript>()) {
			weed.Remove();
		}
		foreach (BabyWormScript worm in Live<BabyWormScript>()) {
			worm.GetSucked();
		}
		Frames(60);
	}
}
