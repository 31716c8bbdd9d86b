using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroManager : MonoBehaviour 
{	[SerializeField] private AnimationClip clip;

    // Start is called before the first frame update
    void Start()
    {	StartCoroutine("LoadMainMenuCoroutine");
    }

    // Update is called once per frame
    void Update()
    {	if (Input.GetKeyDown(KeyCode.Space))
    	{	SceneManager.LoadScene("MainMenu"); }
    }

    /// <summary>
    /// Waits for the intro animation's length, then opens the menu; Space skips the wait.
    /// </summary>
    private System.Collections.IEnumerator LoadMainMenuCoroutine()
    {	yield return new WaitForSeconds(clip.length);
    	SceneManager.LoadScene("MainMenu");
    }
}
