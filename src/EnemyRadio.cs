using UnityEngine;
using Photon.Pun;

public class EnemyRadio : MonoBehaviour
{
	[SerializeField]
	private int hitPoints = 5;
	[SerializeField]
	private GameObject moneyObject;

	[SerializeField]
	private int guardSpawnChanceOneOutOf = 2;
	[SerializeField]
	private Transform guardSpawnPos;
	[SerializeField]
	private GameObject guardGameObject;
	[SerializeField]
	private int maxGuards = 10;
	private int currentGuards;

	public void HitWithBullet(int damage)
	{
		// Damage and spawning run only on the master client, which owns the radio's hit points, and
		// only while the radio stands: a second bullet in the frame of its destroy is not counted.
		if (PhotonNetwork.IsMasterClient && hitPoints > 0)
		{
			hitPoints -= damage;
			// Each hit spawns a guard with a chance of 1 in guardSpawnChanceOneOutOf, using the
			// int Range with an exclusive upper bound.
			if (Mathf.FloorToInt(Random.Range(0, guardSpawnChanceOneOutOf)) == 0)
			{
				// The guard count never goes down, so a radio spawns at most maxGuards guards over
				// its whole life.
				if (currentGuards < maxGuards)
				{
					currentGuards++;
					GameObject guard = PhotonNetwork.Instantiate(guardGameObject.name, guardSpawnPos.position, Quaternion.identity);
					guard.GetComponent<EnemyAI>().BecomeAgressive();
					guard.GetComponent<EnemyAI>().GetHealingLocation(guardSpawnPos);
					guard.GetComponent<EnemyAI>().GetIsGuard(true);
				}
			}

			if (hitPoints < 1)
			{
				// A destroyed radio always drops 8 money.
				for (int i = 0; i < 8; i++)
				{
					PhotonNetwork.Instantiate(moneyObject.name, transform.position, Quaternion.identity);
				}
				InGameManager manager = FindObjectOfType<InGameManager>();
				manager.AlienRadioDestroyed();
				manager.SpawnRadioDestroyFx(transform.position);
				PhotonNetwork.Destroy(this.gameObject);
			}
		}
	}
}
