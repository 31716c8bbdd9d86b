// Plain stand-in for Photon PUN (Photon.Pun, Photon.Realtime), which can't be had here: one local
// client and an in-memory server with rooms by name. Other players are only names in a room, entered
// and left through AddOtherPlayer / RemoveOtherPlayer (the host's join and leave commands).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
	public class Player
	{
		public string NickName;
	}

	public class RoomOptions { }

	internal class Room
	{
		public readonly List<Player> players = new List<Player>();
		public Player master;
	}
}

namespace Photon.Pun
{
	public class PunRPC : Attribute { }

	public enum RpcTarget { All }

	public class MonoBehaviourPunCallbacks : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnCreateRoomFailed(short returnCode, string message) { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
		public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
	}

	public class PhotonView : MonoBehaviour
	{
		/// <summary>The player that instantiated the object; none for scene and room objects, which the master controls.</summary>
		public Player Owner;
		public bool IsMine => Owner == PhotonNetwork.LocalPlayer || (Owner == null && PhotonNetwork.IsMasterClient);
		public void TransferOwnership(Player newOwner) => Owner = newOwner;

		/// <summary>Calls the [PunRPC] method of that name on this object's scripts; All includes this client.</summary>
		public void RPC(string methodName, RpcTarget target, params object[] parameters)
		{
			// A name that no script defines as a [PunRPC] is skipped without a word in this stub,
			// where PUN logs an error; All reaches only this one client.
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
			{
				MethodInfo method = Engine.Method(script, methodName);
				if (method != null && method.IsDefined(typeof(PunRPC))) { method.Invoke(script, parameters); }
			}
		}
	}

	public static class PhotonNetwork
	{
		static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		static Room room;
		public static bool IsConnected { get; private set; }
		public static bool AutomaticallySyncScene;
		public static readonly Player LocalPlayer = new Player();
		public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
		public static bool IsMasterClient => room?.master == LocalPlayer;
		public static Player[] PlayerList => room?.players.ToArray() ?? new Player[0];

		static void Tell(Action<MonoBehaviourPunCallbacks> callback)
		{
			foreach (MonoBehaviourPunCallbacks c in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>()) { callback(c); }
		}

		/// <summary>
		/// OnConnectedToMaster arrives before this returns in this stub; PUN connects in the
		/// background and calls it on a later frame.
		/// </summary>
		public static void ConnectUsingSettings()
		{
			IsConnected = true;
			Tell(c => c.OnConnectedToMaster());
		}

		public static void CreateRoom(string roomName, RoomOptions options)
		{
			if (rooms.ContainsKey(roomName))
			{
				Tell(c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
				return;
			}
			rooms[roomName] = new Room { master = LocalPlayer };
			JoinRoom(roomName);
		}

		public static void JoinRoom(string roomName)
		{
			// An unknown room name is ignored in this stub; PUN calls OnJoinRoomFailed.
			if (rooms.TryGetValue(roomName, out room))
			{
				room.players.Add(LocalPlayer);
				Tell(c => c.OnJoinedRoom());
			}
		}

		public static void LeaveRoom()
		{
			if (room != null) { Leave(room, LocalPlayer); }
			room = null;
		}

		static void Leave(Room r, Player player)
		{
			r.players.Remove(player);
			if (r.players.Count == 0) { rooms.Remove(rooms.First(kv => kv.Value == r).Key); }
			else if (r.master == player) { r.master = r.players[0]; }
		}

		/// <summary>Another client enters the room by name, creating it if there is none.</summary>
		public static void AddOtherPlayer(string roomName, string nickName)
		{
			if (!rooms.TryGetValue(roomName, out Room r)) { rooms[roomName] = r = new Room(); }
			var player = new Player { NickName = nickName };
			r.master ??= player;
			r.players.Add(player);
			if (r == room) { Tell(c => c.OnPlayerEnteredRoom(player)); }
		}

		public static void RemoveOtherPlayer(string nickName)
		{
			foreach (Room r in rooms.Values.ToList())
			{
				Player player = r.players.FirstOrDefault(p => p != LocalPlayer && p.NickName == nickName);
				if (player == null) { continue; }
				Leave(r, player);
				if (r == room) { Tell(c => c.OnPlayerLeftRoom(player)); }
				return;
			}
		}

		public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

		public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
		{
			GameObject g = InstantiateRoomObject(prefabName, position, rotation);
			g.GetComponent<PhotonView>().Owner = LocalPlayer;
			return g;
		}

		public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation) =>
			UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);

		/// <summary>
		/// Destroys any object in this stub; PUN destroys a networked object only for its owner or
		/// the master client.
		/// </summary>
		public static void Destroy(GameObject target) => UnityEngine.Object.Destroy(target);
	}
}
