// Stand-in for the Unity engine: the frame loop, time, input, scene loading and the platform
// calls of the game's scripts. The program that hosts the game holds keys in Input.held, builds a
// scene by its name through SceneManager.sceneBuilder and calls PlayerLoop.RunFrame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public static class PlayerLoop {
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static bool inFrame;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static int frameCount { get; private set; }

		// One frame: Awake and Start where due, FixedUpdate, the physics step, Update and
		// LateUpdate; then the Destroys and a scene load that were asked for.
		public static void RunFrame() {
			inFrame = true;
			for (int i = 0; i < objects.Count; i++) {
				foreach (MonoBehaviour b in Behaviours(objects[i], false)) {
					Wake(b);
				}
			}
			// A Start may make new objects: they wake here before their own Start.
			for (int i = 0; i < objects.Count; i++) {
				foreach (MonoBehaviour b in Behaviours(objects[i], false)) {
					Wake(b);
					if (b.enabled && !b.started && b.gameObject.live) {
						b.started = true;
						Call(b, "Start");
					}
				}
			}
			Send("FixedUpdate");
			Physics.Step();
			Send("Update");
			Send("LateUpdate");
			Time.time += Time.deltaTime;
			frameCount++;
			Input.EndFrame();
			foreach (Object o in destroyQueue.ToArray()) {
				DestroyNow(o);
			}
			destroyQueue.Clear();
			inFrame = false;
			SceneManager.LoadPending();
		}

		// Starts the world over: every object goes, and time, input, the random seed and what the
		// platform was told begin again.
		public static void Clear() {
			foreach (GameObject go in objects.ToArray()) {
				DestroyNow(go);
			}
			destroyQueue.Clear();
			frameCount = 0;
			Time.time = 0f;
			Input.held.Clear();
			Input.EndFrame();
			Random.InitState(1);
			Social.reported.Clear();
			AudioSource.played.Clear();
			SceneManager.loadedScenes.Clear();
			SceneManager.pendingScene = null;
			Application.hasQuit = false;
		}

		internal static void DestroyNow(Object o) {
			GameObject go = o as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) {
					DestroyNow(child.gameObject);
				}
				go.transform.parent = null;
				foreach (Component c in go.components) {
					c.destroyed = true;
				}
				objects.Remove(go);
			} else if (o is Component && !o.destroyed) {
				((Component)o).gameObject.components.Remove((Component)o);
			}
			o.destroyed = true;
		}

		static void Wake(MonoBehaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours(GameObject go, bool started) {
			if (!go.live) {
				return Enumerable.Empty<MonoBehaviour>();
			}
			return go.components.OfType<MonoBehaviour>().Where(b => !started || (b.started && b.enabled)).ToArray();
		}

		static void Send(string methodName) {
			foreach (GameObject go in objects.ToArray()) {
				foreach (MonoBehaviour b in Behaviours(go, true)) {
					if (go.live && !b.destroyed) {
						Call(b, methodName);
					}
				}
			}
		}

		internal static void SendTo(GameObject go, string methodName, object argument) {
			foreach (MonoBehaviour b in Behaviours(go, true)) {
				Call(b, methodName, argument);
			}
		}

		// Finds a behaviour's methods by name, private ones too, as the engine does. An exception
		// is logged and the frame goes on.
		static void Call(MonoBehaviour b, string methodName, params object[] arguments) {
			string key = b.GetType().FullName + "." + methodName;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments.Select(a => a.GetType()).ToArray(), null);
				methods[key] = m;
			}
			if (m == null) {
				return;
			}
			try {
				m.Invoke(b, arguments);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine(b.GetType().Name + "." + methodName + ": " + e.InnerException);
			}
		}
	}

	public static class Time {
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get; internal set; }
	}

	public enum KeyCode { LeftArrow, RightArrow, UpArrow, DownArrow, Z, X, C, Escape }

	public static class Input {
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();

		internal static void EndFrame() { heldLastFrame = new HashSet<KeyCode>(held); }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldLastFrame.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldLastFrame.Contains(key); }

		// The arrow keys, with no smoothing.
		public static float GetAxis(string axisName) {
			if (axisName == "Horizontal") {
				return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
			}
			if (axisName == "Vertical") {
				return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
			}
			return 0f;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }

		// No renderer: nothing is drawn.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Application {
		public static bool hasQuit { get; internal set; }

		public static void Quit() { hasQuit = true; }
	}

	public static class Social {
		public static readonly List<string> reported = new List<string>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			reported.Add(achievementID);
			callback(true);
		}
	}
}

namespace UnityEngine.SceneManagement {

	public static class SceneManager {
		public static Action<string> sceneBuilder;
		public static readonly List<string> loadedScenes = new List<string>();
		internal static string pendingScene;

		public static string activeSceneName { get; private set; }

		// During a frame the load waits for its end. Every object that DontDestroyOnLoad did not
		// keep goes, and the host builds the scene of that name.
		public static void LoadScene(string sceneName) {
			pendingScene = sceneName;
			if (!PlayerLoop.inFrame) {
				LoadPending();
			}
		}

		internal static void LoadPending() {
			if (pendingScene == null) {
				return;
			}
			string sceneName = pendingScene;
			pendingScene = null;
			foreach (GameObject go in PlayerLoop.objects.ToArray()) {
				if (go.transform.parent == null && !go.keep) {
					PlayerLoop.DestroyNow(go);
				}
			}
			activeSceneName = sceneName;
			loadedScenes.Add(sceneName);
			sceneBuilder(sceneName);
		}
	}
}
