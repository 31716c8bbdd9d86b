using Photon.Pun;
using UnityEngine;

/// <summary>
/// Starts the Game scene for this client: spawns its ship and hands it to the scene's scripts, and
/// keeps the asteroid field at its number.
/// </summary>
public class SetupInGame : MonoBehaviour 
{	[SerializeField] GameObject playerPrefab;
	[SerializeField] Transform playerSpawnPos;
	[SerializeField] GameObject asteroidPrefab;
	[SerializeField] Vector2 asteroidAreaCorner1;
	[SerializeField] Vector2 asteroidAreaCorner2;

	// Sits last in the scene, so the other scripts have started when the ship is handed on.
	private void Start() 
	{	GameObject player = PhotonNetwork.Instantiate(playerPrefab.name, playerSpawnPos.position, Quaternion.identity);
		FindObjectOfType<InGameManager>().GetMyPlayer(player);
		FindObjectOfType<Upgrades>().GetMyPlayer(player);
		FindObjectOfType<StarBackground>().GetMyPlayer(player);
		FindObjectOfType<PlayerBase>().GetMyPlayer(player);
		FindObjectOfType<PlayerCamera>().SetPlayerObject(player);
	}

	/// <summary>
	/// Called on the master when a mined asteroid breaks: a new one takes its place somewhere in the
	/// asteroid area.
	/// </summary>
	public void MineableAsteroidDestroyed()
	{	Vector3 pos = new Vector3
		(	Random.Range(asteroidAreaCorner1.x, asteroidAreaCorner2.x),
			Random.Range(asteroidAreaCorner1.y, asteroidAreaCorner2.y),
			0
		);
		PhotonNetwork.InstantiateRoomObject(asteroidPrefab.name, pos, asteroidPrefab.transform.rotation);
	}
}
