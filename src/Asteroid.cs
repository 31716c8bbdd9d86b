/*
 * Handles an asteroid that players cut with a saw. On the owning client, each cut pushes it along
 * the cutter's velocity, removes one health, sometimes spawns a networked money pickup, and
 * shrinks it in proportion to the health left. The zero check runs before the decrement, so the
 * asteroid breaks on the cut after health reaches zero.
 */
using UnityEngine;
using Photon.Pun;

public class Asteroid : MonoBehaviour
{
	[SerializeField]
	private GameObject explodeFx;
	[SerializeField]
	private GameObject moneyObject;
	private Vector3 maxScale;
	private Rigidbody2D rb;
	private PhotonView view;

	private int maxHealth = 10;
	private int health = 10;
	// Start is called before the first frame update
	void Start()
	{
		rb = GetComponent<Rigidbody2D>();
		view = GetComponent<PhotonView>();
		// Health follows the size: 70 per unit of lossy scale, so 1.9 gives 133 and 0.5 gives 35.
		maxHealth = (int)(transform.lossyScale.x * 70);
		health = maxHealth;
		maxScale = transform.lossyScale;
	}

	public void HitWithSaw(Collider2D collision)
	{
		if (view.IsMine)
		{
			if (health <= 0)
			{
				view.RPC("SpawnFx", RpcTarget.All);
				// Integer division: maxHealth 133 gives 6 pickups and 35 gives 1.
				int spawnMoney = maxHealth / 20;
				for (int i = 0; i < spawnMoney; i++)
				{
					PhotonNetwork.Instantiate(moneyObject.name, transform.position, Quaternion.identity);
				}
				FindObjectOfType<SetupInGame>().MineableAsteroidDestroyed();
				PhotonNetwork.Destroy(this.gameObject);
			}

			rb.AddForce(collision.attachedRigidbody.velocity * 10f);
			health--;
			float percentRemaining = ((float)health / maxHealth);
			// Shrinking stops at 30 percent. With maxHealth 133, health 40 sets the scale to about
			// 0.30 of the start, and health 39 changes nothing more.
			if (percentRemaining > 0.3f)
			{
				//Shoot money when getting cut
				if (Mathf.RoundToInt(Random.Range(0, 10)) == 0)
				{
					// The integer Random.Range(0, 10) yields 0 to 9, so about one cut in ten drops
					// money.
					PhotonNetwork.Instantiate(moneyObject.name, transform.position, Quaternion.identity);
				}

				// maxScale is the world scale from Start, written back as local scale, with z
				// fixed at 1.
				Vector3 setSize = new Vector3(maxScale.x * percentRemaining, maxScale.y * percentRemaining, 1);
				transform.localScale = setSize;
			}
		}
	}

	[PunRPC]
	private void SpawnFx()
	{
		Destroy(Instantiate(explodeFx, transform.position, explodeFx.transform.rotation), 3f);
	}

	
}
