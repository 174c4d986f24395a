using UnityEngine;

/// <summary>
/// One for the whole game, kept across scene loads: the chosen fruit, the fruits cleaned and the
/// coins.
/// </summary>
public class SetupManager : MonoBehaviour {

	public static SetupManager instance;

	// PlayerScript sets it from the fruit's tag: apple 0, orange 1, melon 2.
	[HideInInspector]public int curFruitIndex;
	[HideInInspector]public bool[] fruitCleaned;
	[HideInInspector]public bool justCleaned;
	[HideInInspector]public bool firstTime;

	[HideInInspector]public int coinsToCollect;
	[HideInInspector]public int coinsCollected;

	[Header("modes")]
	public bool isEnd;
	public bool isFinal;

	void Awake () {
		instance = this;
		DontDestroyOnLoad (gameObject);

		fruitCleaned = new bool[3];
		firstTime = true;
	}
}
