/*
 * Runs one ship on each client. Only the owning client's copy reads the keys, spends fuel, opens
 * the station and reports damage and pickups to InGameManager. The public wrappers send each
 * effect as an RPC to every copy, so bullets, death effects, visibility, research data and station
 * health are applied on every client. Scene scripts are looked up once in Awake and shared by all
 * the methods, and isInStationUI freezes flight and firing while the ship is docked.
 */
using Photon.Pun;
using UnityEngine;

/// <summary>
/// One player's ship: flight, saw, gun, pickups and the station, plus the RPCs that reach every
/// client's copy of it.
/// </summary>
public class PlayerController : MonoBehaviour 
{	public PhotonView view;
	// Starting weapon values; the weapon upgrades improve on them.
	public float bulletFuelLoss = 5f;
	public int bulletDamage = 1;
	public float fireCooldown = 0.3f;

	[SerializeField] float thrustForce = 10f;
	[SerializeField] float turnSpeed = 180f;
	[SerializeField] float fuelPerSecond = 10f;
	[SerializeField] float bulletForce = 20f;
	[SerializeField] float bulletSpawnDistance = 1f;
	[SerializeField] GameObject bullet;
	[SerializeField] GameObject maxLevelBullet;
	[SerializeField] GameObject deathFx;

	private Rigidbody2D rb;
	private InGameManager manager;
	private ManagerRadioResearch research;
	private bool hasGun;
	private bool hasMaxLevelBullet;
	private bool isInStationUI;
	private float nextFireTime;
	private int shownStationHealth = int.MinValue;

	// Awake, not Start: the ship is handed on and called through its view in the frame it is
	// instantiated.
	private void Awake() 
	{	view = GetComponent<PhotonView>();
		rb = GetComponent<Rigidbody2D>();
		manager = FindObjectOfType<InGameManager>();
		research = FindObjectOfType<ManagerRadioResearch>();
	}

	/// <summary>
	/// At 0.02 s a frame, A or D turns 180 × 0.02 = 3.6 degrees, and W adds 10 × 0.02 = 0.2 units/s
	/// to a ship of mass 1 while burning 0.2 fuel.
	/// </summary>
	private void Update() 
	{	if (!view.IsMine || isInStationUI)
		{	return; }

		if (Input.GetKey(KeyCode.A))
		{	transform.Rotate(0, 0, turnSpeed * Time.deltaTime); }
		if (Input.GetKey(KeyCode.D))
		{	transform.Rotate(0, 0, -turnSpeed * Time.deltaTime); }
		if (Input.GetKey(KeyCode.W))
		{	rb.AddForce(transform.up * thrustForce);
			manager.LoseFuel(fuelPerSecond * Time.deltaTime);
		}

		// Space fires at most once per 0.3 s, and each shot costs 5 fuel. Damage and bullet kind
		// ride in the RPC so that every copy spawns the same bullet.
		if (hasGun && Input.GetKey(KeyCode.Space) && Time.time >= nextFireTime)
		{	nextFireTime = Time.time + fireCooldown;
			manager.LoseFuel(bulletFuelLoss);
			view.RPC("FireBulletRPC", RpcTarget.All, bulletDamage, hasMaxLevelBullet);
		}
	}

	[PunRPC] private void FireBulletRPC(int damage, bool maxLevel)
	{	GameObject prefab = maxLevel ? maxLevelBullet : bullet;
		// The bullet starts 1 unit ahead along the ship's up axis and takes the ship's rotation;
		// it gets no share of the ship's velocity.
		GameObject bulletClone = Instantiate(prefab, transform.position + transform.up * bulletSpawnDistance, transform.rotation);
		bulletClone.GetComponent<Rigidbody2D>().AddForce(transform.up * bulletForce);
		bulletClone.GetComponent<Bullet>().SetDamage(damage);
	}

	public void GetGun()
	{	hasGun = true; }

	public void GetMaxLevelBullet()
	{	hasMaxLevelBullet = true; }

	private void OnCollisionEnter2D(Collision2D collision)
	{	if (view.IsMine && !isInStationUI && collision.gameObject.tag == "Station")
		{	manager.OpenStationUI(); }
	}

	/// <summary>
	/// The saw cuts every physics step while touching. Enemy hit points live on the master, as with
	/// bullets.
	/// </summary>
	private void OnCollisionStay2D(Collision2D collision)
	{	if (collision.gameObject.tag == "Asteroid")
		{	collision.gameObject.GetComponent<Asteroid>().HitWithSaw(GetComponent<Collider2D>()); }
		else if (collision.gameObject.tag == "Enemy" && PhotonNetwork.IsMasterClient)
		{	collision.gameObject.GetComponent<EnemyAI>().HitWithSaw(); }
	}

	/// <summary>
	/// Ownership passes to this client before the network destroy, so the pickup is removed by the
	/// client that collected it.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collision)
	{	if (view.IsMine && collision.gameObject.tag == "Money")
		{	manager.CollectMoney();
			collision.gameObject.GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.LocalPlayer);
			PhotonNetwork.Destroy(collision.gameObject);
		}
	}

	/// <summary>
	/// Zeroing velocity parks the ship while its input is ignored.
	/// </summary>
	public void EnterStationUI()
	{	isInStationUI = true;
		rb.velocity = Vector2.zero;
	}

	public void LeaveStationUI()
	{	isInStationUI = false; }

	/// <summary>
	/// Every copy can be struck, but only the owner's copy charges the damage, so a hit counts
	/// once.
	/// </summary>
	public void ShotWithBullet(int damage)
	{	if (view.IsMine)
		{	manager.TakeDamage(damage); }
	}

	/// <summary>
	/// An enemy fired at this ship; its owner gains research data while researching.
	/// </summary>
	public void ShotAt()
	{	view.RPC("ShotAtRPC", RpcTarget.All); }

	[PunRPC] private void ShotAtRPC()
	{	if (view.IsMine && research.HasResearch())
		{	research.GetNewPlayerData(); }
	}

	public void GetResearch()
	{	view.RPC("GetResearchRPC", RpcTarget.All); }

	[PunRPC] private void GetResearchRPC()
	{	research.GetResearch(); }

	public void DepositResearchData(int data)
	{	view.RPC("DepositResearchDataRPC", RpcTarget.All, data); }

	[PunRPC] private void DepositResearchDataRPC(int data)
	{	research.AddBaseResearchData(data); }

	public void UpdateStationHealth(int health)
	{	view.RPC("UpdateStationHealthRPC", RpcTarget.All, health); }

	[PunRPC] private void UpdateStationHealthRPC(int health)
	{	manager.SetBaseHealthText(health);
		// The alarm sounds only when the value falls below the last one shown; the first report,
		// compared against int.MinValue, never sounds it.
		if (health < shownStationHealth)
		{	manager.StationAttackedAlarm(); }
		shownStationHealth = health;
	}

	/// <summary>
	/// Runs on each copy that receives it: adds change, which may be negative, to this client's
	/// CommunityBank and refreshes its text.
	/// </summary>
	[PunRPC] private void ChangeBankMoney(int change)
	{	CommunityBank bank = FindObjectOfType<CommunityBank>();
		bank.communityBankMoney += change;
		bank.UpdateBankMoneyText();
	}

	public void GetBiggerViewSize(float size)
	{	FindObjectOfType<PlayerCamera>().GetComponent<Camera>().orthographicSize = size; }

	public void SpawnDeathFx()
	{	view.RPC("SpawnDeathFxRPC", RpcTarget.All); }

	[PunRPC] private void SpawnDeathFxRPC()
	{	Destroy(Instantiate(deathFx, transform.position, deathFx.transform.rotation), 3f); }

	public void CleanUpForDeath()
	{	if (isInStationUI)
		{	manager.CloseStationUI(); }
		rb.velocity = Vector2.zero;
	}

	/// <summary>
	/// A hidden ship is neither seen nor hit.
	/// </summary>
	public void SetPlayerActive(bool active)
	{	view.RPC("SetPlayerActiveRPC", RpcTarget.All, active); }

	[PunRPC] private void SetPlayerActiveRPC(bool active)
	{	GetComponent<Renderer>().enabled = active;
		GetComponent<Collider2D>().enabled = active;
	}

	/// <summary>
	/// Resets velocity and heading only; the position is left as it is.
	/// </summary>
	public void Respawn()
	{	rb.velocity = Vector2.zero;
		transform.rotation = Quaternion.identity;
	}
}
