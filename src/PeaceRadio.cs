using Photon.Pun;
using UnityEngine;

/// <summary>
/// Networked radio whose delivery wins the game once it reaches winYPos.
/// </summary>
public class PeaceRadio : MonoBehaviour
{	[SerializeField] float winYPos = 100f;
    // Start is called before the first frame update
    void Start()
    {	InvokeRepeating("CheckIfWin", 15f, 1f);
    }

    void CheckIfWin()
    {	if (PhotonNetwork.IsMasterClient && transform.position.y >= winYPos)
    	{	FindObjectOfType<InGameManager>().RadioWin(); }
    }
}
