/*
 * Lobby flow: connects to Photon, shows the joining UI, then either creates the named room or
 * falls back to joining it when creation fails. Inside a room, the player list is rebuilt on every
 * arrival or departure, and only the master client sees the start options. AutomaticallySyncScene
 * makes the master client's LoadLevel bring every client into the Game scene.
 */
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;

public class MainMenu : MonoBehaviourPunCallbacks
{	[SerializeField] GameObject joiningCanvas;
	[SerializeField] TMP_InputField roomInputField;
	[SerializeField] TMP_InputField nameInputField;
	[SerializeField] GameObject masterOptions;
	[SerializeField] GameObject lobbyCanvas;
	[SerializeField] TMP_Text howManyPlayersText;
	[SerializeField] int maxNameCharacters = 8;
	[SerializeField] GameObject alienRadio;
	[SerializeField] string[] noInputNames;
	[SerializeField] string[] tooLongNames;


    // Start is called before the first frame update
    void Start()
    {	lobbyCanvas.SetActive(false);
    	masterOptions.SetActive(false);
    	joiningCanvas.SetActive(false);
    	alienRadio.SetActive(false);

    	// If already connected, the joining UI is shown at once instead of waiting for
    	// OnConnectedToMaster.
    	if (!PhotonNetwork.IsConnected)
    	{	PhotonNetwork.ConnectUsingSettings(); }
    	else 
    	{	PhotonNetwork.AutomaticallySyncScene = true;
    		joiningCanvas.SetActive(true);
    		alienRadio.SetActive(true);
    	}
    }
    
    public override void OnConnectedToMaster()
    {	PhotonNetwork.AutomaticallySyncScene = true;
		joiningCanvas.SetActive(true);
		alienRadio.SetActive(true);
    }

    /// <summary>
    /// An empty room name does nothing. An empty nickname, or one longer than maxNameCharacters, is
    /// replaced by a random entry from noInputNames or tooLongNames. Random.Range with ints
    /// excludes the upper bound, so the index stays in range, but both arrays must be non-empty.
    /// </summary>
    public void StartOrJoinRoom()
    {	if (roomInputField.text != "")
    	{	if (nameInputField.text != "")
    		{	if (nameInputField.text.Length > maxNameCharacters)
    			{	PhotonNetwork.NickName = tooLongNames[Mathf.RoundToInt(Random.Range(0, tooLongNames.Length))];
    			}
    			else 
    			{	PhotonNetwork.NickName = nameInputField.text; }
    		}
    		else 
    		{	PhotonNetwork.NickName = noInputNames[Mathf.RoundToInt(Random.Range(0, noInputNames.Length))];
    		}
    		RoomOptions options = new RoomOptions();
    		PhotonNetwork.CreateRoom(roomInputField.text, options);
    	}
    }

    /// <summary>
    /// Any failure to create the room, such as the name already being taken, leads to joining the
    /// room with that name.
    /// </summary>
    public override void OnCreateRoomFailed(short returnCode, string message)
    {	PhotonNetwork.JoinRoom(roomInputField.text); }

    public override void OnJoinedRoom()
    {	joiningCanvas.SetActive(false);
    	lobbyCanvas.SetActive(true);

    	if (PhotonNetwork.IsMasterClient)
    	{	masterOptions.SetActive(true); }

    	UpdatePlayerList();
    }

    private void UpdatePlayerList()
    {	string listText = "Connected Players:";
    	for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
    	{	listText += "\n" + PhotonNetwork.PlayerList[i].NickName; }
    	howManyPlayersText.text = listText;
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {	UpdatePlayerList();
    }

    /// <summary>
    /// The master role can pass to this client when another player leaves, so the options are shown
    /// again here.
    /// </summary>
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {	if (PhotonNetwork.IsMasterClient)
    	{	masterOptions.SetActive(true); }
    	UpdatePlayerList();
    }

    public void StartGame()
    {	PhotonNetwork.LoadLevel("Game"); }

    public void LeaveRoom()
    {	PhotonNetwork.LeaveRoom();
    	masterOptions.SetActive(false);
    	lobbyCanvas.SetActive(false);
    	joiningCanvas.SetActive(true);
    	roomInputField.text = "";
    }
}
