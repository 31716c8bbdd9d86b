/*
 * Runs a projectile that arms itself shortly after spawning and removes itself after
 * timeUntilDestroys more seconds. Once it is armed, any trigger it touches destroys it, and a
 * tagged target first receives the damage through its own component. Enemy damage is applied only
 * on the master client, while the other tags are hit on every client holding the bullet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class Bullet : MonoBehaviour
{
	[SerializeField]
	private float timeUntilDestroys = 3f;
	/// <summary>
	/// Stays at 1 unless SetDamage is called.
	/// </summary>
	private int damage = 1;
	private bool doesDamage;
    // Start is called before the first frame update
    IEnumerator Start()
    {
		// FireBulletRPC spawns bullets at the shooter's position, so this delay lets the bullet
		// clear that collider before it can hit anything.
		yield return new WaitForSeconds(0.1f);
		doesDamage = true;
		yield return new WaitForSeconds(timeUntilDestroys);
		Destroy(this.gameObject);
	}

	public void SetDamage(int damageToSet)
	{
		damage = damageToSet;
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
		if (doesDamage)
		{
			if (collision.gameObject.tag == "Player")
			{
				collision.gameObject.GetComponent<PlayerController>().ShotWithBullet(damage);
			}
			else if (collision.gameObject.tag == "Enemy")
			{
				if (PhotonNetwork.IsMasterClient)
				{
					collision.gameObject.GetComponent<EnemyAI>().ShotWithBullet(damage);
				}
			}
			else if (collision.gameObject.tag == "EnemyRadio")
			{
				collision.gameObject.GetComponent<EnemyRadio>().HitWithBullet(damage);
			}
			else if (collision.gameObject.tag == "Station")
			{
				collision.gameObject.GetComponent<PlayerBase>().ShotWithBullet(damage);
			}

			Destroy(this.gameObject);
		}
	}
}
