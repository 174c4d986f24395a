/*
 * A coin that collects itself once the player comes within 0.0425 units of it. Collecting lowers
 * the setup manager's count of coins left, raises its collected count, spawns three dust puffs,
 * plays a pop and a grab sound, unlocks the coin achievement and destroys the coin. Any physics
 * collision plays a landing clip and a glass tap through two audio sources created in Start.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour
{
	private Transform myTransform;

	private AudioSource myAudioSource;
	private AudioSource myTableSource;

	private void Start()
	{
		myTransform = this.transform;

		myAudioSource = AudioManager.instance.CreateSource(true, false, false);
		myTableSource = AudioManager.instance.CreateSource(true, false, false);
	}

	private void Update()
	{
		// The coin stays idle until both the game manager and a player transform exist.
		if (GameManager.instance != null && GameManager.instance.playerTransform != null)
		{
			//Did we collide with the player?
    		if(Vector3.Distance(myTransform.position, GameManager.instance.playerTransform.position) <= 0.0425f)
			{
				Grab();
			}
		}
	}

	public void Grab()
	{
		//Update coins counter
		SetupManager.instance.coinsToCollect--;
		SetupManager.instance.coinsCollected++;

		// Each of the three puffs is shifted by up to 0.025 on every axis, so they scatter around
		// the coin.
		for(int kk = 0; kk < 3; kk++)
		{
			Vector3 spawnPos = myTransform.position;
			float offAmount = 0.025f;
			spawnPos.x += Random.Range(-offAmount, offAmount);
			spawnPos.y += Random.Range(-offAmount, offAmount);
			spawnPos.z += Random.Range(-offAmount, offAmount);

			PrefabManager.instance.SpawnPrefab(PrefabManager.instance.dustParticles0[3], spawnPos, Quaternion.identity);
		}

		AudioManager.instance.PlaySound(GameManager.instance.popSource, AudioManager.instance.pop0, 0.45f, 0.65f, 0.125f, 0.150f);
		AudioManager.instance.PlaySound(GameManager.instance.coinSource, AudioManager.instance.coinGrab0, 0.9f, 0.95f, 0.3f, 0.325f);

		AchievementHelper.UnlockAchievement("ACHIEVEMENT_COIN");
		Destroy(this.gameObject);
	}

	private void OnCollisionEnter(Collision collision)
	{
		AudioManager.instance.PlaySound
		(
			myAudioSource,
			BasicFunctions.PickRandomAudioClipFromArray(AudioManager.instance.coinLand0),
			0.5f,
			0.85f,
			0.35f,
			0.375f
		);

		AudioManager.instance.PlaySound
		(
			myTableSource,
			AudioManager.instance.glassTapClips0[0],
			0.7f,
			0.9f,
			0.25f,
			0.325f
		);
	}
}
