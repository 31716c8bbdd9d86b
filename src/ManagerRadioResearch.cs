/*
 * Tracks the research that builds the alien translator. A player pays startResearchCost from
 * InGameManager's money, gathers data one unit at a time, and deposits it at the base. Payment and
 * deposits are handed to the player object. AddBaseResearchData adds to the base total, and
 * reaching dataNeeded swaps the UI for a completion message; only the master client spawns the
 * networked translator. Dying wipes any undeposited data.
 */
using UnityEngine;
using TMPro;
using Photon.Pun;

public class ManagerRadioResearch : MonoBehaviour 
{	[SerializeField] private int startResearchCost = 40;
	[SerializeField] GameObject startResearchButton;
	public TextMeshProUGUI dataCollectionText;
	[SerializeField] GameObject baseDataCollectionUI;
	[SerializeField] GameObject translatorCompleteText;
	public TextMeshProUGUI baseDataText;
	private InGameManager manager;
	/// <summary>
	/// Data carried by this player but not yet deposited. It is cleared by depositing or by dying.
	/// </summary>
	[SerializeField] private int playerData;
	private int baseData;
	[SerializeField] private int dataNeeded = 100;
	private bool hasResearch;
	/// <summary>
	/// Once set, further base data is ignored.
	/// </summary>
	private bool translatorBuilt;
	[SerializeField] Transform alienTranslatorSpawnPos;
	[SerializeField] GameObject alienTranslator;

    // Start is called before the first frame update
    void Start()
    {	translatorCompleteText.SetActive(false);
    	dataCollectionText.gameObject.SetActive(false);
    	baseDataCollectionUI.SetActive(false);
    	startResearchButton.SetActive(true);

    	dataCollectionText.text = string.Format("Data: {0}", playerData);
    	baseDataText.text = string.Format("Data: {0}/{1}", baseData, dataNeeded);

    	manager = GetComponent<InGameManager>();
    }
    public void LosePlayerDataFromDie()
    {	playerData = 0;
    	dataCollectionText.text = string.Format("Data: {0}", playerData);
    }
    public void ResearchButtonClicked()
    {	if (manager.money >= startResearchCost)
    	{	manager.money -= startResearchCost;
			manager.UpdatePlayerMoneyText();
			manager.myPlayer.GetResearch();
    	}
	}
	public void GetResearch()
	{	GetResearchUI();
		hasResearch = true;
	}

	public bool HasResearch()
	{	return hasResearch;
	}

	private void GetResearchUI()
	{	startResearchButton.SetActive(false);
		dataCollectionText.gameObject.SetActive(true);
		baseDataCollectionUI.SetActive(true);
		startResearchButton.SetActive(false);
	}

	public void DepositData()
	{	if (playerData != 0)
		{	manager.myPlayer.DepositResearchData(playerData);
			playerData = 0;
			dataCollectionText.text = string.Format("Data: {0}", playerData);
		}
	}

	public void AddBaseResearchData(int data)
	{	if (!translatorBuilt)
		{	baseData += data;
			baseDataText.text = string.Format("Data: {0}/{1}", baseData, dataNeeded);

			// For example, with dataNeeded at 100 and 95 already banked, a deposit of 10 gives 105
			// and completes the translator. Only the master client spawns it, so
			// PhotonNetwork.Instantiate creates one shared copy.
			if (baseData >= dataNeeded)
			{	dataCollectionText.gameObject.SetActive(false);
				baseDataCollectionUI.SetActive(false);
				translatorCompleteText.SetActive(true);
				translatorBuilt = true;

				// translator item
				if (PhotonNetwork.IsMasterClient)
				{	PhotonNetwork.Instantiate(alienTranslator.name, alienTranslatorSpawnPos.position, Quaternion.identity); }
			}
		}
	}

	public void GetNewPlayerData()
	{	playerData++;
		dataCollectionText.text = string.Format("Data: {0}", playerData);
	}
}
