/*
 * Moves money one unit at a time between the local player's InGameManager money and the shared
 * bank through InGameManager.UpdateBankMoney. This class only reads communityBankMoney, and its
 * label changes only when UpdateBankMoneyText runs.
 */
using UnityEngine;
using TMPro;

public class CommunityBank : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI communityBankMoneyText;
	public int communityBankMoney;
	private InGameManager manager;
    // Start is called before the first frame update
    void Start()
    {
		manager = FindObjectOfType<InGameManager>();
        communityBankMoneyText.text = "Community Bank: " + communityBankMoney.ToString();
    }

    public void UpdateBankMoneyText()
    {
		communityBankMoneyText.text = "Community Bank: " + communityBankMoney.ToString();
	}

    public void Withdraw()
    {
        // Withdrawing is refused at a zero balance, and depositing is refused when the player has
        // no money.
        if (communityBankMoney > 0)
        {
			ChangeBankMoney(-1);
			manager.money++;
			manager.UpdatePlayerMoneyText();
        }
    }

    void ChangeBankMoney(int change)
    {
        manager.UpdateBankMoney(change);
    }

    public void Deposit()
    {

        if (manager.money > 0)
        {
			ChangeBankMoney(1);
			manager.money--;
			manager.UpdatePlayerMoneyText();
        }
    }
}
