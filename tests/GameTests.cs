// One short test a job of DESIGN.md, played through the host's scenes, then the rules the jobs rest on.
using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test drives the game through Host alone: Run takes one text command such as "key", "type",
/// "click", "hold", "wait", "join" or "leave", and Screen gives the current scene as text, which
/// the tests search by substring or by the scene name in brackets at its start. Some tests also
/// reach into scene objects or call game methods directly. Parallel runs are off for the assembly
/// because the static Host, the static room counter and the process-wide console are shared.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Incremented before each use, so no two rooms made in one run share a number, whatever their
	/// prefix.
	/// </summary>
	static int rooms;
	/// <summary>
	/// Collects all console output; tests look in it for lines like "sound: Alarm". The whole log
	/// since construction is searched, so a sound once played stays found.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	/// <summary>
	/// xUnit makes a new instance for every test, so each test gets its own log and a restarted
	/// Host. SetOut runs first so anything Start prints is logged too.
	/// </summary>
	public GameTests()
	{
		Console.SetOut(output);
		Host.Start();
	}

	/// <summary>
	/// Read again on every use; text saved before a command would be stale.
	/// </summary>
	static string Screen => Host.Screen();

	static void Do(params string[] commands)
	{
		foreach (string command in commands) { Host.Run(command); }
	}

	static void Repeat(int times, string command)
	{
		for (int i = 0; i < times; i++) { Host.Run(command); }
	}

	/// <summary>
	/// Returns one active object of type T or null; used where a single instance is expected, such
	/// as the local ship.
	/// </summary>
	static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	/// <summary>
	/// Counts only objects still in the scene, so ones destroyed by earlier commands are not
	/// counted.
	/// </summary>
	static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

	/// <summary>
	/// Space skips the intro, then Ann joins a new room alone and, with no one before her, can
	/// click StartGame.
	/// </summary>
	static void StartGame() => Do("key Space", $"type Room game{++rooms}", "type Name Ann", "click Join", "click StartGame");

	// The station lies straight behind the spawn point.
	static void Dock() => Do("hold D 1", "hold W 2.5");

	/// <summary>
	/// Docks, moves 20 from the bank into shop money and spends it on the first weapon upgrade so
	/// the ship can fire.
	/// </summary>
	static void BuyGun()
	{
		StartGame();
		Dock();
		Repeat(20, "click Withdraw");
		Do("click UpgradeWeapons", "click Close");
	}
	[Fact]
	public void IntroOpensMainMenuAfterClipOrOnSpace()
	{
		// The clip ends between 3.9 and 4.1 seconds.
		Do("wait 3.9");
		Assert.StartsWith("[Intro]", Screen);
		Do("wait 0.2");
		Assert.StartsWith("[MainMenu]", Screen);
		// Restarts so that Space is pressed while the intro is still playing.
		Host.Start();
		Do("key Space");
		Assert.StartsWith("[MainMenu]", Screen);
	}

	[Fact]
	public void LobbyJoinsListsPlayersHandsOnMasterAndLeaves()
	{
		string room = $"lobby{++rooms}";
		// Bob joins first and Cy last, so the list follows join order; Ann sees no StartGame until
		// Bob leaves.
		Do("key Space", $"join {room} Bob", $"type Room {room}", "type Name Ann", "click Join", $"join {room} Cy");
		Assert.Contains("Players: Connected Players:\nBob\nAnn\nCy\n", Screen);
		Assert.DoesNotContain("StartGame", Screen);
		Do("leave Bob");
		Assert.Contains("Players: Connected Players:\nAnn\nCy\nStartGame: Start game\n", Screen);
		Do("click Leave");
		Assert.Contains("Join: Start or join room", Screen);
		// After leaving, StartGame is no longer on the menu, so the click changes nothing.
		Do("click StartGame");
		Assert.StartsWith("[MainMenu]", Screen);
	}

	[Fact]
	public void NicknamesFollowTheRules()
	{
		// A name with no room typed does not join: the Join button stays.
		Do("key Space", "type Name Ann", "click Join");
		Assert.Contains("Join:", Screen);
		foreach ((string typed, string[] names) in new[] { ("", new[] { "Nameless Drifter", "Anonymous Miner" }),
			("Bartholomew", new[] { "Captain Verbose", "Sir Typesalot" }), ("Maximili", new[] { "Maximili" }) })
		{
			Do($"type Room names{++rooms}", $"type Name {typed}", "click Join");
			Assert.Contains(PhotonNetwork.NickName, names);
			Do("click Leave");
		}
	}

	[Fact]
	public void MenuBackgroundScrolls()
	{
		Do("key Space");
		// Renderer.material is the renderer's own material instance, so its offset reflects the
		// scrolling.
		Material stars = One<MenuStars>().GetComponent<Renderer>().material;
		Do("wait 1");
		Assert.True(stars.mainTextureOffset.x > 0.01f && stars.mainTextureOffset.y > 0.005f);
	}

	[Fact]
	public void GameStartSpawnsTheShipAndSeedsTheBank()
	{
		StartGame();
		PlayerController ship = One<PlayerController>();
		Assert.True(ship.view.IsMine);
		Assert.Same(ship, One<InGameManager>().myPlayer);
		// The bank starts at 1000, fuel at 500 of 500 and base health at 50.
		Assert.Equal(1000, One<CommunityBank>().communityBankMoney);
		Assert.Contains("Fuel: 500/500\nBaseHealth: Base Health: 50\n", Screen);
	}

	[Fact]
	public void FlightTurnsThrustsAndBurnsFuel()
	{
		StartGame();
		Transform ship = One<PlayerController>().transform;
		Do("hold W 2");
		// Two seconds of thrust burn 20 fuel, 10 per second, and move the ship straight up along
		// y.
		Assert.Contains("Fuel: 480/500", Screen);
		Assert.True(ship.position.y > 5f && Math.Abs(ship.position.x) < 0.01f);
		Assert.Equal(ship.position.y, One<PlayerCamera>().transform.position.y);
		Assert.True(One<StarBackground>().GetComponent<Renderer>().material.mainTextureOffset.y > 0.1f);
		// A half turn left, then thrust, carries the ship past x = -2; D turns the other way.
		Do("hold A 0.5", "hold W 1");
		Assert.True(ship.position.x < -2f);
	}

	[Fact]
	public void WarningsFollowFuelAndHitPointThresholds()
	{
		StartGame();
		// Thirty seconds leave 200 fuel with no warning; 0.2 seconds more drop it below 200 and
		// the low warning plays. Ten more seconds bring it to about 98, which plays the critical
		// warning followed by the alarm.
		Do("hold W 30");
		Assert.DoesNotContain("FuelStatusLow", output.ToString());
		Do("hold W 0.2");
		Assert.Contains("sound: FuelStatusLow", output.ToString());
		Do("hold W 10");
		Assert.Contains("sound: FuelStatusCriticallyLow\nsound: Alarm", output.ToString());
		InGameManager manager = One<InGameManager>();
		// The ship has 10 hit points: at 4 left nothing plays, at 3 the hit sound is followed by
		// the low warning, and at 1 the critical warning plays.
		manager.TakeDamage(6);
		Assert.DoesNotContain("ShipIntegrityLow", output.ToString());
		manager.TakeDamage(1);
		Assert.Contains("sound: Hit\nsound: ShipIntegrityLow", output.ToString());
		manager.TakeDamage(2);
		Assert.Contains("sound: ShipIntegrityCriticallyLow", output.ToString());
	}

	[Fact]
	public void SawWearsAsteroidDownUntilItBreaksAndIsReplaced()
	{
		StartGame();
		Asteroid small = One<Asteroid>();
		Do("hold A 0.5", "hold W 2");
		// Unity's == counts a destroyed object as null, so the first check means the asteroid is
		// worn but still alive and the second means it broke.
		Assert.True(small.transform.localScale.x < 0.45f && small != null);
		Do("hold W 2");
		Assert.True(small == null);
		// A replacement spawns, so four asteroids remain after one breaks.
		Assert.Equal(4, Count<Asteroid>());
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Explosion");
		Assert.DoesNotContain("Moneys: 0", Screen);
	}

	[Fact]
	public void MoneyIsCollectedOnceOrVanishesAfterItsTime()
	{
		StartGame();
		// Two coins lie on the flight path and one lies off it at (-5, -5).
		PhotonNetwork.Instantiate("Money", new Vector3(0, 3, 0), Quaternion.identity);
		PhotonNetwork.Instantiate("Money", new Vector3(0, 3, 0), Quaternion.identity);
		PhotonNetwork.Instantiate("Money", new Vector3(-5, -5, 0), Quaternion.identity);
		Do("hold W 2");
		// The count is 2, one per coin, with each coin counted once.
		Assert.Contains("Money: Moneys: 2", Screen);
		Do("wait 57");
		// The coin off the path has now existed for 59 seconds and is still there; it is gone by
		// 61.
		Assert.Equal(1, Count<Money>());
		Do("wait 2");
		Assert.Equal(0, Count<Money>());
	}

	[Fact]
	public void StationOpensRefuelsAndClosesToFlyAgain()
	{
		StartGame();
		Dock();
		Assert.Contains("Close: Close", Screen);
		Assert.DoesNotContain("RepairShip", Screen);
		// The fuel used to reach the station is refilled. Thrust held while docked, and one W
		// press after Close, leave the tank full.
		Do("hold W 1", "click Close", "key W");
		Assert.Contains("Fuel: 500/500", Screen);
		Assert.DoesNotContain("Close: Close", Screen);
	}

	[Fact]
	public void RepairCostsHalfTheMissingHitPointsRoundedUp()
	{
		StartGame();
		// Seven missing points cost ceil(7 / 2) = 4. With only 3 money the repair does nothing,
		// and with 4 it restores all 10.
		One<InGameManager>().TakeDamage(7);
		Dock();
		Assert.Contains("RepairShip: Repair Ship: 4", Screen);
		Repeat(3, "click Withdraw");
		Do("click RepairShip");
		Assert.Contains("HitPoints: 3", Screen);
		Do("click Withdraw", "click RepairShip");
		Assert.Contains("HitPoints: 10", Screen);
		Assert.Contains("ShopMoney: Money: 0", Screen);
		Assert.DoesNotContain("RepairShip", Screen);
	}

	[Fact]
	public void BankMovesOneAtATimeAndNeverBelowZero()
	{
		StartGame();
		Dock();
		Repeat(2, "click Withdraw");
		// Each click moves exactly 1. The third deposit finds no shop money and changes nothing.
		Assert.Contains("ShopMoney: Money: 2\nBank: Community Bank: 998", Screen);
		Repeat(3, "click Deposit");
		Assert.Contains("ShopMoney: Money: 0\nBank: Community Bank: 1000", Screen);
		// Only 1000 of the 1001 withdrawals go through; the bank stops at 0.
		Repeat(1001, "click Withdraw");
		Assert.Contains("ShopMoney: Money: 1000\nBank: Community Bank: 0", Screen);
	}

	[Fact]
	public void UpgradesUnlockInOrderWithRisingCostsUntilMaxedOut()
	{
		StartGame();
		Dock();
		Repeat(420, "click Withdraw");
		Do("click ShowUpgradeHelp");
		Assert.Contains("UpgradeHelp: Nav:", Screen);
		// The first nav level costs 20 (420 to 400) and shows coordinates, and the next costs 30.
		// The five further clicks cost 180 in all and reach the maximum.
		Do("click HideUpgradeHelp", "click UpgradeNav");
		Assert.Contains("Coordinates: 0, -8", Screen);
		Assert.Contains("ShopMoney: Money: 400", Screen);
		Assert.Contains("UpgradeNav: 30", Screen);
		Repeat(5, "click UpgradeNav");
		Assert.Contains("ShopMoney: Money: 220", Screen);
		Assert.Contains("UpgradeNav: Maxed out", Screen);
		Assert.Equal(15f, One<PlayerCamera>().GetComponent<Camera>().orthographicSize);
		Assert.Equal(100f, GameObject("MinimapCamera").GetComponent<Camera>().orthographicSize);
		Assert.True(GameObject("BaseLocator").activeInHierarchy && GameObject("Radar").activeInHierarchy);
		Repeat(4, "click UpgradeFuel");
		Assert.Contains("ShopMoney: Money: 70\n", Screen);
		// Four fuel upgrades cost 150 and raise the tank by 1200 over the starting 500.
		Assert.Equal(1700, One<InGameManager>().maxFuel);
		Do("click UpgradeWeapons", "click UpgradeWeapons");
		PlayerController ship = One<PlayerController>();
		// Comparing tuples checks all three weapon values in one assert.
		Assert.Equal((4f, 1, 0.3f), (ship.bulletFuelLoss, ship.bulletDamage, ship.fireCooldown));
		Assert.Contains("UpgradeWeapons: 50", Screen);
	}

	/// <summary>
	/// Finds an object by name when it has no component type of its own to search for; First throws
	/// if none is active.
	/// </summary>
	static GameObject GameObject(string name) =>
		UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name).gameObject;

	[Fact]
	public void ShotsCostFuelAndDestroyARadio()
	{
		BuyGun();
		Do("hold D 1", "hold W 1", "key Space");
		Assert.Contains("Fuel: 485/500", Screen);
		Assert.Equal(1, Count<Bullet>());
		// Eight seconds of fire destroy one of the three radios, whose money drop is at least 8.
		Do("hold Space 8");
		Assert.Equal(2, Count<EnemyRadio>());
		Assert.True(Count<Money>() >= 8);
	}

	[Fact]
	public void EnemiesKeepToTheMaximumChaseShootAndDie()
	{
		StartGame();
		Do("wait 30");
		// After 30 seconds there are exactly three enemies, the most that spawn.
		Assert.Equal(3, Count<EnemyAI>());
		Do("hold D 0.5", "hold W 4", "wait 15");
		Assert.DoesNotContain("HitPoints: 10", Screen);
		Assert.Contains("sound: Hit", output.ToString());
		(int enemies, int money) = (Count<EnemyAI>(), Count<Money>());
		EnemyAI enemy = One<EnemyAI>();
		// Two bullets and a saw cut in one frame: the enemy dies and drops its money once.
		enemy.ShotWithBullet(10);
		enemy.ShotWithBullet(10);
		enemy.HitWithSaw();
		// Only one enemy is removed and only 3 coins drop.
		Assert.Equal((enemies - 1, money + 3), (Count<EnemyAI>(), Count<Money>()));
	}

	[Fact]
	public void DeathShowsTheDeadScreenThenRespawnsWithNothing()
	{
		StartGame();
		Dock();
		Repeat(3, "click Withdraw");
		// The ship carries 3 money. Fifty-one seconds of thrust would burn 510 fuel, more than the
		// full 500, so the ship dies.
		Do("click Close", "hold W 51");
		Assert.Contains("Dead: Your ship was destroyed", Screen);
		Assert.False(One<PlayerController>().GetComponent<Collider2D>().enabled);
		Do("wait 5");
		Assert.DoesNotContain("Dead:", Screen);
		// After five seconds it respawns at the origin with 1 hit point, and the money it carried
		// is lost.
		Assert.Contains("HitPoints: 1\nMoney: Moneys: 0", Screen);
		Assert.Equal(Vector3.zero, One<PlayerController>().transform.position);
	}

	[Fact]
	public void StationFallsToShotsAndEveryoneLoses()
	{
		BuyGun();
		Do("hold D 1", "hold W 1", "hold D 1", "key Space", "wait 1");
		// One hit takes the base from 50 to 49 and sounds the alarm; twenty seconds of fire
		// destroy it and the Lose scene loads.
		Assert.Contains("BaseHealth: Base Health: 49", Screen);
		Assert.Contains("sound: Alarm", output.ToString());
		Do("hold Space 20");
		Assert.StartsWith("[Lose]", Screen);
	}

	[Fact]
	public void RadiosSpawnGuardsDropMoneyAndOnlyTheThirdWins()
	{
		StartGame();
		EnemyRadio[] radios = UnityEngine.Object.FindObjectsOfType<EnemyRadio>();
		Repeat(5, "wait 0");
		// Five one-damage hits destroy the first radio, which drops 8 coins and leaves guards
		// behind.
		for (int i = 0; i < 5; i++) { radios[0].HitWithBullet(1); }
		Assert.Equal(8, Count<Money>());
		Assert.True(Count<EnemyAI>() > 0);
		Do("wait 20");
		Assert.DoesNotContain("HitPoints: 10", Screen);
		// Two bullets in one frame destroy the second radio once.
		radios[1].HitWithBullet(5);
		radios[1].HitWithBullet(5);
		Do("wait 0");
		// Two radios down is not yet a win; the third switches to CombatWin.
		Assert.StartsWith("[Game]", Screen);
		radios[2].HitWithBullet(5);
		Do("wait 0");
		Assert.StartsWith("[CombatWin]", Screen);
	}

	[Fact]
	public void ResearchDataBuildsTheTranslatorThatWinsByPeace()
	{
		StartGame();
		Dock();
		Repeat(40, "click Withdraw");
		Do("click Research");
		Assert.Contains("Data: Data: 0", Screen);
		Assert.Contains("BaseData: Data: 0/100", Screen);
		// Research uses the withdrawn money and shows the ship and base data counts, and its
		// button then disappears.
		Assert.DoesNotContain("Research:", Screen);
		EnemyTarget ship = One<PlayerController>().GetComponent<EnemyTarget>();
		ship.CheckIfGetData();
		// Each call adds one data point to the ship. Depositing empties the ship and brings the
		// base to 2.
		ship.CheckIfGetData();
		Do("click DepositData");
		Assert.Contains("Data: Data: 0", Screen);
		Assert.Contains("BaseData: Data: 2/100", Screen);
		// Another 98 brings the base to 100 of 100, which completes the translator.
		One<PlayerController>().DepositResearchData(98);
		Assert.Contains("TranslatorComplete:", Screen);
		Do("click Close", "hold D 1", "hold W 6", "wait 15");
		Assert.StartsWith("[RadioWin]", Screen);
	}

	[Fact]
	public void EndScreensLeadBackToTheMainMenu()
	{
		foreach (string end in new[] { "Lose", "CombatWin", "RadioWin" })
		{
			// Unity finishes a LoadScene call on a later frame, so "wait 0" runs before the click.
			SceneManager.LoadScene(end);
			Do("wait 0", "click MainMenu");
			Assert.StartsWith("[MainMenu]", Screen);
		}
	}
}
