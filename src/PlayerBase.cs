/*
 * Tracks a station's health on the master client only, lowering it for bullet damage and by 1 per
 * collision with an Enemy-tagged object, and reporting each new value through the linked
 * PlayerController.
 */
using UnityEngine;

public class PlayerBase : MonoBehaviour
{
    [SerializeField]
    private int health = 50;
    private InGameManager manager;
    private PlayerController myPlayer;

    private void Start()
    {
        manager = FindObjectOfType<InGameManager>();

    }
    /// <summary>
    /// GetMyPlayer must run first, because this reads myPlayer.
    /// </summary>
    public void ShotWithBullet(int damage)
    {
        if (Photon.Pun.PhotonNetwork.IsMasterClient)
        {
            health -= damage;
            myPlayer.UpdateStationHealth(health);
            CheckIfLost();
        }
    }

    public void GetMyPlayer(GameObject player)
    {
        myPlayer = player.GetComponent<PlayerController>();
        if (Photon.Pun.PhotonNetwork.IsMasterClient)
        {
            myPlayer.UpdateStationHealth(health);
        }
    }

    private void CheckIfLost()
    {
        // Zero counts as lost, so 50 damage on 50 health ends the game.
        if (health < 1)
        {
            manager.StationDestroyed();
        }
    }
    private void OnCollisionEnter2D(Collision2D collision)

    {
        if (Photon.Pun.PhotonNetwork.IsMasterClient)
        {
            if (collision.gameObject.tag == "Enemy")
            {
                health -= 1;
                myPlayer.UpdateStationHealth(health);
                CheckIfLost();
            }
        }

    }

}
