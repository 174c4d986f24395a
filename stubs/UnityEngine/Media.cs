// Stand-in for the Unity engine: camera, lines, particles, sound and UI, written from the calls of
// the game's scripts. Nothing is drawn or heard: lines keep their points, particle systems their
// rate, UI its text, and each clip that plays is listed in AudioSource.played for the host.
using System.Collections.Generic;

namespace UnityEngine {

	public class Camera : Behaviour {
		// A fixed lens: 60 degrees of vertical view on a 16:9 screen.
		const float tanHalfView = 0.57735f;
		const float aspect = 16f / 9f;

		public static Camera main {
			get {
				foreach (GameObject go in PlayerLoop.objects) {
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled && go.live) {
						return cam;
					}
				}
				return null;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + 0.5f * l.x / (l.z * tanHalfView * aspect), 0.5f + 0.5f * l.y / (l.z * tanHalfView), l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			Vector3 l = new Vector3((position.x - 0.5f) * 2f * position.z * tanHalfView * aspect, (position.y - 0.5f) * 2f * position.z * tanHalfView, position.z);
			return transform.position + transform.rotation * l;
		}
	}

	public class Material : Object { }

	public class LineRenderer : Component {
		public Material material;
		public float startWidth, endWidth;
		public int numCapVertices;
		public bool useWorldSpace = true;
		Vector3[] points = new Vector3[2];

		public int positionCount {
			get { return points.Length; }
			set { System.Array.Resize(ref points, value); }
		}

		public void SetPosition(int index, Vector3 position) { points[index] = position; }

		public void SetPositions(Vector3[] positions) {
			for (int i = 0; i < points.Length && i < positions.Length; i++) {
				points[i] = positions[i];
			}
		}

		public Vector3 GetPosition(int index) { return points[index]; }
	}

	public class ParticleSystem : Component {
		public float emissionRate;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public static readonly List<string> played = new List<string>();

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool bypassEffects;
		public float spatialBlend;

		public void Play() {
			if (clip != null) {
				played.Add(clip.name);
			}
		}
	}

	public class WaitForSeconds {
		public WaitForSeconds(float seconds) { }
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class RawImage : Behaviour { }
}
