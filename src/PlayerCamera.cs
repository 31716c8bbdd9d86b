/*
 * Keeps the camera centred on the assigned player in x and y, at a fixed z.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour 
{	[SerializeField] private float zCoordinate = -10;
	private GameObject player;
	
	public void SetPlayerObject(GameObject playerObject)
	{	player = playerObject; 
	}
	
	void Update()
	{	if (player != null)
		{	transform.position = new Vector3(player.transform.position.x, player.transform.position.y, zCoordinate); }
	}

}
