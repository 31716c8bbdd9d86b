/*
 * A networked pickup with a limited lifetime. The client that owns it at Start waits
 * timeTillDestroy seconds and then destroys it through Photon. If ownership has moved away by
 * then, it reclaims ownership and destroys it 3 seconds later. The destroyed flag prevents a
 * second destroy call.
 */
using Photon.Pun;
using UnityEngine;

public class Money : MonoBehaviour
{	[SerializeField]
	float timeTillDestroy = 60f;
	private PhotonView view;
	private bool destroyed = false;
    // Start is called before the first frame update
    void Start()
    {
        view = GetComponent<PhotonView>();

        if (view.IsMine)
        {	StartCoroutine("DestroyCoroutine"); }
    }

    private System.Collections.IEnumerator DestroyCoroutine()
    {	yield return new WaitForSeconds(timeTillDestroy);
    	if (!destroyed)
    	{	if (view.IsMine)
    		{	PhotonNetwork.Destroy(gameObject);
    			destroyed = true;
    		}
    		else
    		{	view.TransferOwnership(PhotonNetwork.LocalPlayer);
    			StartCoroutine("DelayedDestroyCoroutine");
    		}
    	}
    }

    private System.Collections.IEnumerator DelayedDestroyCoroutine()
    {	yield return new WaitForSeconds(3f);
		if (!destroyed)
		{	PhotonNetwork.Destroy(gameObject);
			destroyed = true;
		}
    }


}
