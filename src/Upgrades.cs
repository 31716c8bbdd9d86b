/*
 * Sells three tiered upgrades (navigation, fuel, weapons) using the money held by the
 * InGameManager on the same GameObject. Each upgrade method checks that the level cap has not been
 * reached and that the player can pay. It then deducts the cost, raises the level, and sets the
 * button text to the next price or "Maxed out". Finally it applies that level's effect through the
 * manager or the player's PlayerController. GetMyPlayer must run before nav level 4 or any weapons
 * purchase, because those dereference myPlayer.
 */
using UnityEngine;
using TMPro;

public class Upgrades : MonoBehaviour
{
    private PlayerController myPlayer;
    private InGameManager manager;
    [SerializeField]
    private TextMeshProUGUI navText;  //Text of the upgrade button (shows cost)
    [SerializeField]
    private int startingNavUpgradeCost;  //Starting cost
    [SerializeField]
    private int navUpgradeIncrease;  //Amount to increase cost by with each new level
    [SerializeField]
    private int maxNavLevel;  //Highest possible level for the upgrade
    [SerializeField]
    private TextMeshProUGUI fuelText;
    [SerializeField]
    private int startingFuelUpgradeCost;
    [SerializeField]
    private int fuelUpgradeIncrease;
    [SerializeField]
    private int maxFuelLevel;
    [SerializeField]
    private TextMeshProUGUI weaponsText;
    [SerializeField]
    private int startingWeaponsUpgradeCost;
    [SerializeField]
    private int weaponsUpgradeIncrease;
    [SerializeField]
    private int maxWeaponsLevel;

    [SerializeField]
    private GameObject upgradeHelp;  //Tooltip for upgrades

    private int navUpgradeLevel;
    private int navUpgradeCost;
    private int fuelUpgradeLevel;
    private int fuelUpgradeCost;
    private int weaponsUpgradeLevel;
    private int weaponsUpgradeCost;

    // Start is called before the first frame update
    void Start()
    {
        // The manager must be a sibling component on this GameObject, since every upgrade method
        // reads and writes its money.
        manager = GetComponent<InGameManager>();
        navUpgradeCost = startingNavUpgradeCost;
        navText.text = navUpgradeCost.ToString();
        fuelUpgradeCost = startingFuelUpgradeCost;
        fuelText.text = fuelUpgradeCost.ToString();
        weaponsUpgradeCost = startingWeaponsUpgradeCost;
        weaponsText.text = weaponsUpgradeCost.ToString();
        // The tooltip starts hidden; ShowUpgradeHelp and HideUpgradeHelp toggle the same object
        // afterwards.
        HideUpgradeHelp();
    }

    public void ShowUpgradeHelp()
    {
        upgradeHelp.SetActive(true);
    }

    public void HideUpgradeHelp()
    {
        upgradeHelp.SetActive(false);
    }

    public void GetMyPlayer(GameObject player)
    {
        myPlayer = player.GetComponent<PlayerController>();
    }

    /// <summary>
    /// Cost rises linearly per purchase: with a starting cost of 100 and an increase of 50, the
    /// player pays 100, then 150, then 200.
    /// </summary>
    public void UpgradeNav()
    {
        if(navUpgradeLevel < maxNavLevel && manager.money >= navUpgradeCost)
        {
            // The money text is refreshed right after deducting, so the display matches the new
            // balance before any effect runs.
            manager.money -= navUpgradeCost;
            manager.UpdatePlayerMoneyText();
            navUpgradeLevel += 1;
            // On the final level the cost is left unchanged and the text reads "Maxed out"; the
            // level check at the top then refuses further purchases.
            if (navUpgradeLevel == maxNavLevel)
            {
                navText.text = "Maxed out";
            }
            else
            {
                navUpgradeCost += navUpgradeIncrease;
                navText.text = navUpgradeCost.ToString();
            }
            // Effects are keyed to the level just reached, so each purchase unlocks exactly one
            // feature in order from coordinates to bigger radar.
            switch (navUpgradeLevel)
            {
                case 1:  //Coordinates
                    manager.GetCoordinatesText();
                    break;
                case 2:  //Base locator arrow
                    manager.GetBaseLocatorArrow();
                    break;
                case 3:  //Radar
                    manager.GetRadar();
                    break;
                case 4:  //Bigger view
                    // This is the only nav effect that goes through myPlayer rather than the
                    // manager.
                    myPlayer.GetBiggerViewSize(15f);
                    break;
                case 5:  //Bigger radar
                    manager.GetBiggerRadarSize();
                    break;
            }
        }
    }

    public void UpgradeFuel()
    {
        if (fuelUpgradeLevel < maxFuelLevel && manager.money >= fuelUpgradeCost)
        {
            manager.money -= fuelUpgradeCost;
            manager.UpdatePlayerMoneyText();
            fuelUpgradeLevel += 1;
            if (fuelUpgradeLevel == maxFuelLevel)
            {
                fuelText.text = "Maxed out";
            }
            else
            {
                fuelUpgradeCost += fuelUpgradeIncrease;
                fuelText.text = fuelUpgradeCost.ToString();
            }
            // Each level sets an absolute capacity (800, 1200, 1700) rather than adding to the
            // previous one.
            switch (fuelUpgradeLevel)
            {
                case 1:  //Medium
                    manager.maxFuel = 800;
                    break;
                case 2:  //Big
                    manager.maxFuel = 1200;
                    break;
                case 3:  //Huge
                    manager.maxFuel = 1700;
                    break;
            }
            // The refill runs on every successful fuel purchase, after the new capacity is set, so
            // buying also tops up the tank.
            manager.RefillFuel();
        }
    }

    public void UpgradeWeapons()
    {
        if (weaponsUpgradeLevel < maxWeaponsLevel && manager.money >= weaponsUpgradeCost)
        {
            manager.money -= weaponsUpgradeCost;
            manager.UpdatePlayerMoneyText();
            weaponsUpgradeLevel += 1;
            if (weaponsUpgradeLevel == maxWeaponsLevel)
            {
                weaponsText.text = "Maxed out";
            }
            else
            {
                weaponsUpgradeCost += weaponsUpgradeIncrease;
                weaponsText.text = weaponsUpgradeCost.ToString();
            }
            // Every case uses myPlayer, which is only set by GetMyPlayer.
            switch (weaponsUpgradeLevel)
            {
                case 1:  //Gun
                    myPlayer.GetGun();
                    break;
                case 2:  //Better gun
                    // Weapon levels stack: this and later cases only change settings on a player
                    // who already received the gun at level 1.
                    myPlayer.bulletFuelLoss = 4f;
                    break;
                case 3:  //Strong bullets
                    myPlayer.bulletDamage = 2;
                    break;
                case 4:  //Max level
                    // The last level both shortens the fire cooldown to 0.17 seconds and switches
                    // to the max-level bullet.
                    myPlayer.fireCooldown = 0.17f;
                    myPlayer.GetMaxLevelBullet();
                    break;
            }
        }
    }
}
