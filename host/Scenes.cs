// The game's build as the editor holds it: the six scenes, composed in code (objects, components,
// serialized fields, tags, UI and wired buttons), and the prefabs, registered by name. No art.
using System;
using System.Collections.Generic;
using System.Reflection;
using Pathfinding;
using Photon.Pun;
using TMPro;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Maps each scene name to the builder that Engine runs when that scene loads; the three end
	/// scenes share EndScreen and differ only in their result line. Prefabs are built once here,
	/// outside any scene, so later scene loads, which destroy only live objects, keep them.
	/// </summary>
	public static void Register()
	{
		Engine.scenes["Intro"] = Intro;
		Engine.scenes["MainMenu"] = MainMenu;
		Engine.scenes["Game"] = Game;
		Engine.scenes["Lose"] = () => EndScreen("The aliens destroyed the station.");
		Engine.scenes["CombatWin"] = () => EndScreen("All three alien radios are silenced. You win!");
		Engine.scenes["RadioWin"] = () => EndScreen("The peace radio reached the aliens. Peace wins!");
		Prefabs();
	}

	static void Intro()
	{
		Add<IntroManager>(Obj("Intro"), "clip", new AnimationClip { length = 4f });
	}

	static void MainMenu()
	{
		Add<MenuStars>(With<Renderer>(Obj("Stars")), "movementSpeed", new Vector2(0.02f, 0.01f));
		// The input fields hang under JoiningCanvas, and the player count and MasterOptions hang
		// under LobbyCanvas, so disabling one canvas hides its whole group from the host's Visible
		// check.
		GameObject joining = Canvas("JoiningCanvas"), lobby = Canvas("LobbyCanvas");
		TMP_InputField room = Add<TMP_InputField>(Obj("Room", parent: joining)), name = Add<TMP_InputField>(Obj("Name", parent: joining));
		TMP_Text players = Text("Players", "", lobby);
		GameObject masterOptions = Obj("MasterOptions", parent: lobby);
		MainMenu menu = Add<MainMenu>(Obj("MainMenu"),
			"joiningCanvas", joining, "roomInputField", room, "nameInputField", name, "masterOptions", masterOptions,
			"lobbyCanvas", lobby, "howManyPlayersText", players, "maxNameCharacters", 8, "alienRadio", With<Renderer>(Obj("AlienRadio")),
			"noInputNames", new[] { "Nameless Drifter", "Anonymous Miner" }, "tooLongNames", new[] { "Captain Verbose", "Sir Typesalot" });
		// Each button lies under the canvas or object that governs when it shows; StartGame sits
		// under MasterOptions.
		Button("Join", "Start or join room", menu.StartOrJoinRoom, joining);
		Button("StartGame", "Start game", menu.StartGame, masterOptions);
		Button("Leave", "Leave room", menu.LeaveRoom, lobby);
	}

	static void EndScreen(string result)
	{
		EndScreenManager end = Obj("EndScreen").AddComponent<EndScreenManager>();
		GameObject canvas = Canvas("Canvas");
		Text("Result", result, canvas);
		Button("MainMenu", "Main menu", end.LoadMainMenu, canvas);
	}

	static void Game()
	{
		// The ship view is 10 and the minimap is 50, so the minimap spans five times as much.
		Add<PlayerCamera>(With<Camera>(Obj("Camera"), "orthographicSize", 10f));
		GameObject minimapCamera = With<Camera>(Obj("MinimapCamera"), "orthographicSize", 50f);
		With<StarBackground>(With<Renderer>(Obj("Stars")));
		GameObject spawn = Obj("Spawn"), translatorSpawn = Obj("TranslatorSpawn", 0, 4);
		// The station has a collider but no Rigidbody2D, so in a collision its inverse mass is 0
		// and the other body takes the whole push; radius 3 at (0, -12) puts its edge at y = -9.
		GameObject station = With<EnemyTarget>(With<PlayerBase>(With<CircleCollider2D>(Obj("Station", 0, -12, tag: "Station"), "radius", 3f)));

		// Left of the spawn point: the asteroid field, smallest first.
		foreach ((float x, float y, float scale) in new[] { (-9f, 0f, 0.5f), (-12f, 8f, 1.9f), (-12f, -8f, 1.2f), (-18f, 14f, 1.5f) })
			UnityEngine.Object.Instantiate(Resources.Load("Asteroid"), new Vector3(x, y, 0), Quaternion.identity).transform.localScale = new Vector3(scale, scale, 1);

		// Ahead: the three alien radios; to the right: the enemies.
		foreach ((float x, float y) in new[] { (0f, 35f), (-30f, 40f), (30f, 40f) })
		{
			// The radios' views have no owner, so only the master's copies count as their own.
			// Each GuardSpawn lies 4 units right of its radio, e.g. (4, 35) for the middle one.
			GameObject radio = With<PhotonView>(With<CircleCollider2D>(Obj("AlienRadio", x, y, tag: "EnemyRadio"), "radius", 1.5f));
			Add<EnemyRadio>(radio, "hitPoints", 5, "moneyObject", Resources.Load("Money"), "guardSpawnChanceOneOutOf", 2,
				"guardSpawnPos", Obj("GuardSpawn", x + 4, y).transform, "guardGameObject", Resources.Load("Guard"), "maxGuards", 3);
		}
		// The spawner's own transform is its spawn point, (70, 0), the middle of the patrol box
		// (55, -15) to (85, 15) given to the Enemy and Rammer prefabs.
		GameObject spawner = Obj("EnemySpawner", 70, 0);
		Add<EnemySpawner>(spawner, "timeBeforeFirstEnemySpawn", 5f, "spawnCooldown", 6f, "enemySpawnPoint", spawner.transform,
			"enemies", new List<GameObject> { Resources.Load("Enemy"), Resources.Load("Rammer") }, "maxEnemies", 3);

		GameObject hud = Canvas("HUD");
		TMP_Text health = Text("HitPoints", "", hud), money = Text("Money", "", hud), fuel = Text("Fuel", "", hud);
		TMP_Text coordinates = Text("Coordinates", "", hud), baseHealth = Text("BaseHealth", "", hud);
		TextMeshProUGUI data = Text("Data", "", hud);
		GameObject translatorComplete = Text("TranslatorComplete", "Alien translator built: push the peace radio up past the station!", hud).gameObject;
		GameObject minimap = Obj("Minimap", parent: hud), baseLocator = Obj("BaseLocator", parent: minimap), radar = Obj("Radar", parent: hud);
		GameObject dead = Obj("DeadCanvas");
		Text("Dead", "Your ship was destroyed. Respawning...", dead);

		// The shop texts, the buttons and BaseDataUI all sit under StationCanvas, so the host
		// shows and finds none of them while that canvas is disabled.
		GameObject stationCanvas = Canvas("StationCanvas"), baseDataUI = Obj("BaseDataUI", parent: stationCanvas);
		TextMeshProUGUI shopMoney = Text("ShopMoney", "Money: 0", stationCanvas), bank = Text("Bank", "", stationCanvas);
		GameObject help = Text("UpgradeHelp", "Nav: coordinates, base locator, radar, bigger view, bigger radar. Fuel: bigger tanks. " +
			"Weapons: gun, cheaper shots, stronger bullets, fast fire.", stationCanvas).gameObject;
		TextMeshProUGUI baseData = Text("BaseData", "", baseDataUI);

		GameObject manager = With<PhotonView>(Obj("Manager"));
		InGameManager game = Add<InGameManager>(manager, "maxHitPoints", 10, "maxFuel", 500, "stationCanvasObject", stationCanvas,
			"view", manager.GetComponent<PhotonView>(), "healthText", health, "moneyText", money, "fuelText", fuel,
			"coordinate_text", coordinates, "baseLocator", baseLocator, "minimapContainer", minimap, "radarMap", radar,
			"alienRadioDestroyFx", Resources.Load("Explosion"), "spaceStationTransform", station.transform, "minimapCamera", minimapCamera,
			"deadCanvasObject", dead, "playerSpawnPos", spawn.transform, "baseHealthText", baseHealth, "startingBankMoney", 1000,
			"shopPlayerMoneyText", shopMoney);
		Upgrades upgrades = Add<Upgrades>(manager, "upgradeHelp", help,
			"startingNavUpgradeCost", 20, "navUpgradeIncrease", 10, "maxNavLevel", 5,
			"startingFuelUpgradeCost", 25, "fuelUpgradeIncrease", 25, "maxFuelLevel", 3,
			"startingWeaponsUpgradeCost", 20, "weaponsUpgradeIncrease", 15, "maxWeaponsLevel", 4);
		ManagerRadioResearch research = Add<ManagerRadioResearch>(manager, "startResearchCost", 40, "dataCollectionText", data,
			"baseDataCollectionUI", baseDataUI, "translatorCompleteText", translatorComplete, "baseDataText", baseData, "dataNeeded", 100,
			"alienTranslatorSpawnPos", translatorSpawn.transform, "alienTranslator", Resources.Load("AlienTranslator"));
		CommunityBank communityBank = Add<CommunityBank>(manager, "communityBankMoneyText", bank);

		Button("Close", "Close", game.CloseStationUI, stationCanvas);
		// Button returns the label. The repair label and its object, which carries the Button,
		// reach InGameManager through Set, because the delegate needs game to exist first.
		TextMeshProUGUI repair = Button("RepairShip", "Repair Ship", game.RepairShip, stationCanvas);
		Set(game, "repairButtonText", repair, "repairButton", repair.gameObject);
		Button("Deposit", "Deposit 1", communityBank.Deposit, stationCanvas);
		Button("Withdraw", "Withdraw 1", communityBank.Withdraw, stationCanvas);
		Set(upgrades, "navText", Button("UpgradeNav", "", upgrades.UpgradeNav, stationCanvas),
			"fuelText", Button("UpgradeFuel", "", upgrades.UpgradeFuel, stationCanvas),
			"weaponsText", Button("UpgradeWeapons", "", upgrades.UpgradeWeapons, stationCanvas));
		Button("ShowUpgradeHelp", "? (pointer enter)", upgrades.ShowUpgradeHelp, stationCanvas);
		Button("HideUpgradeHelp", "? (pointer exit)", upgrades.HideUpgradeHelp, stationCanvas);
		Set(research, "startResearchButton", Button("Research", "Start research: 40", research.ResearchButtonClicked, stationCanvas).gameObject);
		Button("DepositData", "Deposit data", research.DepositData, baseDataUI);

		GameObject sound = Obj("Sound");
		// Each call adds another looping source to the one Sound object; the effect source is
		// added bare, with no clip.
		AudioSource Source(string clip) => Add<AudioSource>(sound, "clip", Clip(clip), "loop", true);
		Add<SoundPlayer>(sound, "backgroundSource", Source("Background"), "alarmSource", Source("Alarm"), "effectSource", sound.AddComponent<AudioSource>(),
			"hitClip", Clip("Hit"), "shipIntegrityLowClip", Clip("ShipIntegrityLow"), "shipIntegrityCriticallyLowClip", Clip("ShipIntegrityCriticallyLow"),
			"fuelStatusLowClip", Clip("FuelStatusLow"), "fuelStatusCriticallyLowClip", Clip("FuelStatusCriticallyLow"));

		// Last, so that the other scripts have started when it hands the ship on.
		Add<SetupInGame>(Obj("Setup"), "playerPrefab", Resources.Load("Player"), "playerSpawnPos", spawn.transform,
			"asteroidPrefab", Resources.Load("Asteroid"), "asteroidAreaCorner1", new Vector2(-40, -20), "asteroidAreaCorner2", new Vector2(-15, 20));
	}

	static void Prefabs()
	{
		GameObject explosion = Prefab("Explosion"), money = Prefab("Money", "Money");
		// A trigger, so the physics step sends trigger messages instead of pushing bodies apart.
		Add<Money>(With<PhotonView>(With<CircleCollider2D>(money, "radius", 0.4f, "isTrigger", true)), "timeTillDestroy", 60f);
		// A bullet weighs 0.02, so one AddForce of 20 (the ship's bulletForce) gives 20 × 0.02 /
		// 0.02 = 20 units/s; as triggers, bullets never push what they hit.
		GameObject Bullet(string name, float radius) =>
			With<Bullet>(With<CircleCollider2D>(With<Rigidbody2D>(Prefab(name), "mass", 0.02f), "radius", radius, "isTrigger", true), "timeUntilDestroys", 3f);
		GameObject bullet = Bullet("Bullet", 0.2f), maxLevelBullet = Bullet("MaxLevelBullet", 0.35f);

		GameObject player = Body(Prefab("Player", "Player"), 1f, 1f, 0.5f);
		// The ship's references to the bullet and death prefabs lie outside the cloned object, so
		// Instantiate leaves them pointing at these prefabs.
		Add<PlayerController>(With<Renderer>(With<EnemyTarget>(player)), "bullet", bullet, "maxLevelBullet", maxLevelBullet, "deathFx", explosion);

		// Scale 1.5 makes the prefab's world radius 1 × 1.5 = 1.5. The Game scene overwrites the
		// scale on each asteroid it places, so a scale of 0.5 gives a radius of 0.5.
		Add<Asteroid>(Body(Prefab("Asteroid", "Asteroid"), 5f, 1f, 1f), "explodeFx", explosion, "moneyObject", money).transform.localScale = new Vector3(1.5f, 1.5f, 1);
		Add<PeaceRadio>(Body(Prefab("AlienTranslator"), 1f, 1f, 1f), "winYPos", 20f);

		// All three enemies share a tag, body and bullet. minHitpoints is half of maxHitpoints by
		// integer division: 10 gives 5, 6 gives 3 and 8 gives 4. Guards patrol from (-35, 30) to
		// (35, 45), the band around the radios.
		foreach ((string name, bool shoots, float speed, int hitPoints, Vector2 corner1, Vector2 corner2) in new[]
		{
			("Enemy", true, 100f, 10, new Vector2(55, -15), new Vector2(85, 15)),
			("Rammer", false, 150f, 6, new Vector2(55, -15), new Vector2(85, 15)),
			("Guard", true, 100f, 8, new Vector2(-35, 30), new Vector2(35, 45)),
		})
			Add<EnemyAI>(With<Seeker>(Body(Prefab(name, "Enemy"), 1f, 0.5f, 0.8f)), "speed", speed, "turnSpeed", 1f, "maxHitpoints", hitPoints,
				"minHitpoints", hitPoints / 2, "distanceToShoot", 15f, "bulletForce", 20f, "doesShoot", shoots, "distanceUntilAgressive", 30f,
				"patrolCorner1", corner1, "patrolCorner2", corner2, "bullet", bullet, "moneyObject", money, "explodeFx", explosion);
	}

	// A networked body: solid circle, Rigidbody2D, PhotonView.
	static GameObject Body(GameObject g, float mass, float drag, float radius) =>
		With<PhotonView>(With<CircleCollider2D>(With<Rigidbody2D>(g, "mass", mass, "drag", drag), "radius", radius));

	/// <summary>
	/// A second prefab of the same name replaces the first. inScene false keeps it out of the live
	/// objects, so its scripts get no Awake or Start until it is cloned.
	/// </summary>
	static GameObject Prefab(string name, string tag = "Untagged") => Resources.prefabs[name] = new GameObject(name, false) { tag = tag };

	/// <summary>
	/// Parenting comes before positioning, so x and y are world coordinates even under a parent.
	/// </summary>
	static GameObject Obj(string name, float x = 0, float y = 0, GameObject parent = null, string tag = "Untagged")
	{
		var g = new GameObject(name) { tag = tag };
		g.transform.SetParent(parent?.transform);
		g.transform.position = new Vector3(x, y, 0);
		return g;
	}

	static GameObject Canvas(string name) => With<Canvas>(Obj(name));

	static TextMeshProUGUI Text(string name, string text, GameObject parent) => Add<TextMeshProUGUI>(Obj(name, parent: parent), "text", text);

	/// <summary>A button with its label on the same object; returns the label.</summary>
	static TextMeshProUGUI Button(string name, string label, Action onClick, GameObject parent)
	{
		// Label and Button share one object, so the host's click command and its screen output
		// both use this name.
		TextMeshProUGUI text = Text(name, label, parent);
		Add<Button>(text.gameObject, "onClick", onClick);
		return text;
	}

	static AudioClip Clip(string name) => new AudioClip { name = name };

	static GameObject With<T>(GameObject g, params object[] fields) where T : Component, new()
	{
		Add<T>(g, fields);
		return g;
	}

	/// <summary>
	/// On a live object, AddComponent runs Awake before Set fills the fields. Start comes only
	/// after the whole scene builder returns, when every field is set.
	/// </summary>
	static T Add<T>(GameObject g, params object[] fields) where T : Component, new() => Set(g.AddComponent<T>(), fields);

	/// <summary>Sets serialized fields by name, as the editor does.</summary>
	static T Set<T>(T target, params object[] fields)
	{
		// Names and values alternate, and each name must be a field found on the static type T. An
		// unknown name gives a null FieldInfo and a NullReferenceException, and an odd count runs
		// past the array.
		for (int i = 0; i < fields.Length; i += 2)
			typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
		return target;
	}
}
