/*
 * Returns to the scene named MainMenu when LoadMainMenu is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndScreenManager : MonoBehaviour
{

    public void LoadMainMenu()
    {
		SceneManager.LoadScene("MainMenu");
    }
}
