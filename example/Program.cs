// Does the engine's part on the stand-in: starts the game, reads keys from standard input, runs
// the frames and prints what a player would see.
//   dotnet run --project example [--end] [--final]
// Each line is one step, "<frames> [key ...]": those keys (KeyCode names) are held for that many
// frames, then let go (one more frame); a line with only a number waits that many frames. A line
// without a number, or with a key name that is not a KeyCode, is skipped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {

	public static int Main(string[] args) {
		Scenes.NewGame(args.Contains("--end"), args.Contains("--final"));
		string line;
		while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
			string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int frames;
			if (parts.Length == 0 || !int.TryParse(parts[0], out frames)) {
				continue;
			}
			string unknown = parts.Skip(1).FirstOrDefault(key => !Enum.TryParse<KeyCode>(key, out _));
			if (unknown != null) {
				Console.Error.WriteLine("not a key: " + unknown + "; the line is skipped");
				continue;
			}
			int sounds = AudioSource.played.Count, reports = Social.reported.Count, loads = SceneManager.loadedScenes.Count;
			foreach (string key in parts.Skip(1)) {
				Input.held.Add(Enum.Parse<KeyCode>(key));
			}
			// Letting go takes one more frame, so that the game sees the keys come up.
			int release = Input.held.Count > 0 ? 1 : 0;
			for (int i = 0; i < frames + release && !Application.hasQuit; i++) {
				if (i == frames) {
					Input.held.Clear();
				}
				PlayerLoop.RunFrame();
			}
			Console.WriteLine(Status(sounds, reports, loads));
		}
		return 0;
	}

	static string Status(int sounds, int reports, int loads) {
		List<string> status = new List<string> { "frame " + PlayerLoop.frameCount, SceneManager.activeSceneName };
		PlayerScript player = GameManager.instance.playerScript;
		if (player != null) {
			string tool = player.netTransform.position.y > -500f ? "net" : player.schaarTransform.position.y > -500f ? "scissors" : player.stofzuigerTransform.position.y > -500f ? "vacuum" : "none";
			status.Add("player " + player.transform.position + " tool " + tool + (player.stuckToFruit ? " stuck to fruit" : ""));
		}
		if (SceneManager.activeSceneName == "fruit" && FruitCoreScript.instance != null) {
			FruitCoreScript core = FruitCoreScript.instance;
			status.Add(string.Format("flies [{0}]{1} weeds [{2}]{3} worms [{4}]{5}", core.flyTextText.text, core.flyCheckObject.activeSelf ? " done" : "",
				core.plantTextText.text, core.plantCheckObject.activeSelf ? " done" : "", core.wormTextText.text, core.wormCheckObject.activeSelf ? " done" : ""));
			status.Add((AppleContainer.instance.clean ? "clean" : "not clean") + " says \"" + core.textText.text + "\"");
		}
		SetupManager setup = SetupManager.instance;
		status.Add(string.Format("fruit {0} coins {1} to collect {2} collected cleaned {3}", setup.curFruitIndex, setup.coinsToCollect, setup.coinsCollected,
			string.Concat(setup.fruitCleaned.Select(c => c ? "x" : "-"))));
		status.Add("sounds: " + string.Join(" ", AudioSource.played.Skip(sounds)));
		status.Add("achievements: " + string.Join(" ", Social.reported.Skip(reports)));
		status.Add("loaded: " + string.Join(" ", SceneManager.loadedScenes.Skip(loads)));
		if (Application.hasQuit) {
			status.Add("quit");
		}
		return string.Join(" | ", status);
	}
}
