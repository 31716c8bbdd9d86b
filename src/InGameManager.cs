/*
 * Runs the local player's side of a networked match: ship hit points, fuel, personal money, the
 * station menu, unlockable navigation aids, and the scene changes that end the game. TakeDamage
 * and LoseFuel lower the stats and play warnings, each guarded by a flag so it plays once. Each
 * frame, Update checks those stats and starts the PlayerDie coroutine, which freezes the player
 * for five seconds and then respawns it. Game-ending events and the radio effect are sent as
 * Photon RPCs to all clients. Most methods read myPlayer, so they rely on GetMyPlayer having set
 * it.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InGameManager : MonoBehaviour 
{	[SerializeField] private int maxHitPoints = 10;
	/// <summary>
	/// Start overwrites this with maxHitPoints, so the initializer has no effect.
	/// </summary>
	private int hitPoints = 10;
	public int maxFuel;
	private float currentFuel;
	/// <summary>
	/// Holds the last rounded fuel value shown. UpdateFuelText rewrites the text only when this
	/// value changes, and the warning thresholds in LoseFuel compare against it instead of the
	/// float.
	/// </summary>
	private int currentFuelInt;
	/// <summary>
	/// Holds the last rounded position written to the coordinate text, so Update rewrites that text
	/// only when the position changes.
	/// </summary>
	private Vector2Int playerPosInt;
	[SerializeField] GameObject stationCanvasObject;
	private Canvas stationCanvas;
	public int money = 0;
	
	/// <summary>
	/// Stays false while PlayerDie runs, so Update does not start the coroutine again on every
	/// frame of the death pause.
	/// </summary>
	private bool isMyPlayerAlive = true;
	[SerializeField] private PhotonView view;

	[SerializeField] TMP_Text healthText;
	[SerializeField] TMP_Text moneyText;
	[SerializeField] TMP_Text fuelText;
	[SerializeField] TMP_Text coordinate_text;
	[SerializeField] GameObject baseLocator;
	[SerializeField] GameObject minimapContainer;
	[SerializeField] GameObject radarMap;
	[SerializeField] GameObject alienRadioDestroyFx;
	[SerializeField] GameObject repairButton;
	[SerializeField] TextMeshProUGUI repairButtonText;
	[SerializeField] Transform spaceStationTransform;
	[SerializeField] GameObject minimapCamera;
	[SerializeField] GameObject deadCanvasObject;
	
	// player
	public PlayerController myPlayer;
	[SerializeField] Transform playerSpawnPos;

	// community bank
	[SerializeField] TMP_Text baseHealthText;
	/// <summary>
	/// Counted down only by this client's calls to AlienRadioDestroyed. The third call sends the
	/// combat-win RPC.
	/// </summary>
	private int alienRadiosRemaining = 3;
	
	[SerializeField]
	private int startingBankMoney = 1000;

	private Upgrades upgrades;
	private SoundPlayer soundPlayer;
	private bool hasCoordinates;
	/// <summary>
	/// These flags keep each voice warning from repeating. They are reset by refuelling, by
	/// repairing, or by the respawn in PlayerDie.
	/// </summary>
	private bool hasPlayedLowFuel;
	private bool hasPlayedCritLowFuel;
	private bool hasPlayedLowShipIntegrity;
	private bool hasPlayedCritLowShipIntegrity;
	[SerializeField] private TextMeshProUGUI shopPlayerMoneyText;

	public void OpenStationUI()
	{	RefillFuel();
		stationCanvas.enabled = true;
		myPlayer.EnterStationUI();
		UpdatePlayerMoneyText();

		if (hitPoints < maxHitPoints)
		{	repairButton.SetActive(true);
			// Repair costs half the missing hit points, rounded up. For example, with a maximum of
			// 10 and 3 left, 7 / 2 = 3.5, which gives a cost of 4. This must match the formula in
			// RepairShip.
			repairButtonText.text = "Repair Ship: " + Mathf.CeilToInt((maxHitPoints - hitPoints) / 2f).ToString();
		}
		else 
		{	repairButton.SetActive(false); }
	}

	public void CloseStationUI()
	{	stationCanvas.enabled = false;
		upgrades.HideUpgradeHelp();
		myPlayer.LeaveStationUI();
	}

	public void RefillFuel()
	{
		// The alarm is stopped only when fuel is under 100, the level at which LoseFuel starts it.
		if (currentFuel < 100) 
		{	soundPlayer.StopAlarm(); }
		currentFuel = maxFuel;
		hasPlayedLowFuel = false;
		hasPlayedCritLowFuel = false;
	}

	/// <summary>
	/// Sends the change, not a total, so every client adds it to its own bank value and changes
	/// made at nearly the same time by two players are all kept.
	/// </summary>
	public void UpdateBankMoney(int change)
	{	myPlayer.view.RPC("ChangeBankMoney", RpcTarget.All, change);		
	}

	/// <summary>
	/// Shows the coordinate readout and fills it once. From then on, Update keeps it current
	/// because hasCoordinates is true.
	/// </summary>
	public void GetCoordinatesText()
	{	hasCoordinates = true;
		coordinate_text.gameObject.SetActive(true);

		Vector2Int playerPos = new Vector2Int
		(	Mathf.RoundToInt(myPlayer.transform.position.x),
			Mathf.RoundToInt(myPlayer.transform.position.y)
		);
		coordinate_text.text = playerPos.x.ToString() + ", " + playerPos.y.ToString();
	}

	public void GetBaseLocatorArrow()
	{	minimapContainer.SetActive(true);
		StartCoroutine("BaseLocator");
	}

	public void GetRadar()
	{	radarMap.SetActive(true);		
	}

	/// <summary>
	/// An orthographic size of 100 is half the view height, so the minimap shows 200 world units
	/// vertically.
	/// </summary>
	public void GetBiggerRadarSize()
	{	minimapCamera.GetComponent<Camera>().orthographicSize = 100;
	}

	public void RepairShip()
	{
		// If the player cannot pay, nothing changes and the repair button stays visible.
		var cost = Mathf.CeilToInt((maxHitPoints - hitPoints) / 2f); 
		if (money >= cost)
		{	money -= cost;
			hitPoints = maxHitPoints;
			UpdatePlayerMoneyText();
			UpdateHealthText();
			repairButton.SetActive(false);
			hasPlayedCritLowShipIntegrity = false;
			hasPlayedLowShipIntegrity = false;
			soundPlayer.StopAlarm();
		}
	}

	public void UpdatePlayerMoneyText()
	{	moneyText.text = "Moneys: " + money.ToString();
		shopPlayerMoneyText.text = "Money: " + money.ToString();
	}

	private void UpdateHealthText()
	{	healthText.text = hitPoints.ToString();
	}

	public void TakeDamage(int damage)
	{	hitPoints -= damage;
		UpdateHealthText();
		soundPlayer.HitSound();

		// At exactly 1 hit point, the critical line and the alarm play and the method returns,
		// skipping the low warning. Once the critical line has played, a later hit that leaves 1
		// falls through to the low check instead. At 2 or 3 hit points, only the low line plays.
		// At 0 or below, no warning plays, and Update handles death.
		if (hitPoints > 0)
		{	if (hitPoints == 1)
			{	if (!hasPlayedCritLowShipIntegrity)
				{	soundPlayer.ShipIntegrityCriticallyLow(); 
					hasPlayedCritLowShipIntegrity = true;
					soundPlayer.StartAlarm();
					return;
				}
			}
			if (hitPoints <= 3)
			{	if (!hasPlayedLowShipIntegrity)
				{	soundPlayer.ShipIntegrityLow(); 
					hasPlayedLowShipIntegrity = true;
				}
			}
		}
	}

	public void StationAttackedAlarm()
	{	soundPlayer.StartAlarm(); }

	public void CollectMoney()
	{	money++;
		UpdatePlayerMoneyText();
	}

	public void LoseFuel(float loss)
	{	currentFuel -= loss;
		UpdateFuelText();

		// Uses the rounded value. Under 100 plays the critical line and alarm once. Under 200
		// plays the low line once. A drop from 250 straight to 90 plays only the critical line;
		// the low line comes on the next call.
		if (currentFuelInt > 0)
		{	if (currentFuelInt < 100) 
			{	if (!hasPlayedCritLowFuel)
				{	soundPlayer.FuelStatusCriticallyLow(); 
					hasPlayedCritLowFuel = true;
					soundPlayer.StartAlarm();
					return;
				}
			}
			if (currentFuelInt < 200)
			{	if (!hasPlayedLowFuel)
				{	soundPlayer.FuelStatusLow(); 
					hasPlayedLowFuel = true;
				}
			}
		}
	}
	private void UpdateFuelText()
	{	if (currentFuelInt != Mathf.RoundToInt(currentFuel))
		{	currentFuelInt = Mathf.RoundToInt(currentFuel);
			fuelText.text = currentFuelInt.ToString() + "/" + maxFuel.ToString();
		}
	}

	public void AlienRadioDestroyed()
	{
		alienRadiosRemaining--;
		if (alienRadiosRemaining < 1)
		{	view.RPC("CombatWinGame", RpcTarget.All); }
	}

	public void SetBaseHealthText(int health)
	{	baseHealthText.text = "Base Health: " + health.ToString(); 
	}

	public void StationDestroyed()
	{	view.RPC("LoseGame", RpcTarget.All); 
	}

	public void RadioWin()
	{	view.RPC("RadioWinGameRPC", RpcTarget.All);		
	}

	[PunRPC] private void LoseGame()
	{	PhotonNetwork.LeaveRoom();
		SceneManager.LoadScene("Lose");
	}

	[PunRPC] private void CombatWinGame()
	{	PhotonNetwork.LeaveRoom();
		SceneManager.LoadScene("CombatWin");
	}

	[PunRPC] private void RadioWinGameRPC()
	{	PhotonNetwork.LeaveRoom();
		SceneManager.LoadScene("RadioWin");
	}

	public void SpawnRadioDestroyFx(Vector3 pos)
	{	view.RPC("SpawnAlienRadioDestroyFxRPC", RpcTarget.All, pos); }

	[PunRPC] private void SpawnAlienRadioDestroyFxRPC(Vector3 pos)
	{	GameObject newRadioFx = Instantiate(alienRadioDestroyFx, pos, alienRadioDestroyFx.transform.rotation);
		Destroy(newRadioFx, 7f);
	}

	public void GetMyPlayer(GameObject player)
	{	myPlayer = player.GetComponent<PlayerController>();
		// Only the master client seeds the bank. Because UpdateBankMoney broadcasts a change,
		// every client receives the starting amount exactly once rather than once per player.
		if (PhotonNetwork.IsMasterClient)
		{	UpdateBankMoney(startingBankMoney); }
	}

	private void Start() 
	{	stationCanvas = stationCanvasObject.GetComponent<Canvas>();
		upgrades = gameObject.GetComponent<Upgrades>();
		soundPlayer = FindObjectOfType<SoundPlayer>();
		
		currentFuel = maxFuel;
		// Matches the text set below, so UpdateFuelText leaves it alone until the rounded fuel
		// actually drops.
		currentFuelInt = maxFuel;

		stationCanvas.enabled = false;

		coordinate_text.gameObject.SetActive(false);
		radarMap.SetActive(false);
		minimapContainer.SetActive(false);
		deadCanvasObject.SetActive(false);

		hitPoints = maxHitPoints;

		fuelText.text = currentFuelInt.ToString() + "/" + maxFuel.ToString();
		healthText.text = hitPoints.ToString();
		moneyText.text = "Moneys: " + money.ToString();
	}

	private void Update() 
	{	if (isMyPlayerAlive)
		{	if (hasCoordinates)
			{	Vector2Int playerPos = new Vector2Int
				(	Mathf.RoundToInt(myPlayer.transform.position.x),
					Mathf.RoundToInt(myPlayer.transform.position.y)
				);

				if (playerPos != playerPosInt)
				{	playerPosInt = playerPos;
					coordinate_text.text = playerPosInt.x.ToString() + ", " + playerPosInt.y.ToString();
				}
			}

			// Hit points below one or fuel at zero or less both count as death.
			if (hitPoints < 1 || currentFuel <= 0)
			{	myPlayer.SpawnDeathFx(); 
				StartCoroutine("PlayerDie");
			}
		}
	}

	private System.Collections.IEnumerator PlayerDie()
	{	isMyPlayerAlive = false;
		Debug.Log("Player Die" + Random.Range(0, 100).ToString());
		soundPlayer.StopAllSoundsForDeath();
		myPlayer.CleanUpForDeath();

		Rigidbody2D playerRb = myPlayer.GetComponent<Rigidbody2D>();
		// Hit points are set to 1 and are not restored during respawn, so the ship returns at
		// critical integrity. That is why the critical line and alarm are played at the end.
		hitPoints = 1;
		GetComponent<ManagerRadioResearch>().LosePlayerDataFromDie();

		playerRb.velocity = new Vector2(0,0);
		playerRb.Sleep();
		myPlayer.enabled = false;
		myPlayer.SetPlayerActive(false);
		deadCanvasObject.SetActive(true);
		
		yield return new WaitForSeconds(5f);
		
		myPlayer.SetPlayerActive(true);
		myPlayer.enabled = true;
		myPlayer.transform.position = playerSpawnPos.transform.position;
		// Dying costs all carried money, and the fuel tank is refilled.
		money = 0;
		currentFuel = maxFuel;
		UpdatePlayerMoneyText();
		UpdateHealthText();

		deadCanvasObject.SetActive(false);
		playerRb.WakeUp();

		soundPlayer.StartSoundsAfterDeath();
		hasPlayedLowFuel = false;
		hasPlayedCritLowFuel = false;
		// The low-integrity flag is left set because 1 hit point is below that threshold. The
		// critical line is played directly below instead of through TakeDamage.
		hasPlayedLowShipIntegrity = true;
		hasPlayedCritLowShipIntegrity = false;


		myPlayer.Respawn();
		soundPlayer.ShipIntegrityCriticallyLow();
		soundPlayer.StartAlarm();

		// Set last, after fuel has been refilled, so the death check in Update sees the new values
		// and does not fire again.
		isMyPlayerAlive = true;
	}
	
	private System.Collections.IEnumerator BaseLocator()
	{	Vector3 difference = spaceStationTransform.position - myPlayer.transform.position;
		difference.z = 0;
		// The arrow angle comes from the direction to the station. For example, a difference of
		// (0, 10) gives atan2 = 90°, pointing up. The coroutine restarts itself every 4 seconds,
		// and each call to GetBaseLocatorArrow starts another chain.
		float rotZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
		baseLocator.transform.rotation = Quaternion.AngleAxis(rotZ, Vector3.forward);
		yield return new WaitForSeconds(4f);
		StartCoroutine("BaseLocator");
	}
}
