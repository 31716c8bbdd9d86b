/*
 * Spawns enemies on the master client only. After timeBeforeFirstEnemySpawn, it spawns a random
 * prefab from enemies at enemySpawnPoint every spawnCooldown seconds while fewer than maxEnemies
 * are alive. EnemyAI calls EnemyDestroyed when a non-guard enemy dies, which frees a slot.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class EnemySpawner : MonoBehaviour
{
	[SerializeField]
	private float timeBeforeFirstEnemySpawn = 5f;
	[SerializeField]
	private float spawnCooldown = 6f;
	[SerializeField]
	private Transform enemySpawnPoint;
	[SerializeField]
	private Transform healingLocation;
	[SerializeField]
	private List<GameObject> enemies = new List<GameObject>();
	private int currentEnemies;
	[SerializeField]
	private int maxEnemies = 35;
	// Start is called before the first frame update
	void Start()
	{
		if (PhotonNetwork.IsMasterClient)
		{
			// Overrides the serialized healingLocation, so spawned enemies flee back to the spawn
			// point.
			healingLocation = enemySpawnPoint;
			InvokeRepeating("SpawnEnemies", timeBeforeFirstEnemySpawn, spawnCooldown);
		}
	}

	public void EnemyDestroyed()
	{
		currentEnemies--;
	}

	void SpawnEnemies()
	{
		if (currentEnemies < maxEnemies)
		{
			// The integer Random.Range excludes the upper bound, so three prefabs give index 0, 1
			// or 2.
			int enemyOutOf = Mathf.FloorToInt(Random.Range(0, enemies.Count));
			// A room object belongs to the room rather than to any one player.
			GameObject enemyToMake = PhotonNetwork.InstantiateRoomObject(enemies[enemyOutOf].name, enemySpawnPoint.position, Quaternion.identity);
			enemyToMake.GetComponent<EnemyAI>().GetHealingLocation(healingLocation);
			currentEnemies++;
		}
	}


}
