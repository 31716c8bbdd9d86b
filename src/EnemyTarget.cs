/*
 * Marks objects that enemies aim at. CheckIfGetData forwards an enemy's shot to a PlayerController
 * on the same object, if it has one.
 */
using UnityEngine;

public class EnemyTarget : MonoBehaviour
{
	public void CheckIfGetData()
	{
		Debug.Log("Enemy target recieved it");
		if(GetComponent<PlayerController>() != null)
		{
			Debug.Log("Enemy target sent to player controller");
			GetComponent<PlayerController>().ShotAt();
		}
	}
}
