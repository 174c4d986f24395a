using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The fade behind GameManager.globalTransition: fades out, then loads a scene or quits the game.
/// </summary>
public class TransitionScript : MonoBehaviour {

	private float fadeTarget;
	private float fadeCur;
	private float fadeSpeed;

	private bool loadScene;
	private string sceneName;
	private bool quit;

	private bool inTransition;

	/// <summary>
	/// Fades out (or back in) at _speed. Once the fade is over it loads _sceneName, or quits the
	/// game when _quit is set.
	/// </summary>
	public void Reset (bool _fadeOut, float _speed, bool _loadScene, string _sceneName, bool _quit) {
		fadeTarget = _fadeOut ? 1 : 0;
		fadeSpeed = _speed;
		loadScene = _loadScene;
		sceneName = _sceneName;
		quit = _quit;
		inTransition = true;
	}

	void Update () {
		fadeCur = Mathf.Lerp (fadeCur, fadeTarget, fadeSpeed * Time.deltaTime);

		// The eased fade counts as over within 0.01 of its target.
		if (inTransition && BasicFunctions.IsApproximately (fadeCur, fadeTarget, 0.01f)) {
			inTransition = false;
			if (quit) {
				Application.Quit ();
			} else if (loadScene) {
				SceneManager.LoadScene (sceneName);
			}
		}
	}
}
