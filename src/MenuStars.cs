using UnityEngine;

/// <summary>
/// Scrolls the background by moving the texture offset; the texture must wrap for the scroll to
/// repeat.
/// </summary>
public class MenuStars : MonoBehaviour
{	private Renderer myRenderer;
	private Material myMaterial;
	[SerializeField] private Vector2 movementSpeed;

    // Start is called before the first frame update
    void Start()
    {	myRenderer = GetComponent<Renderer>();
    	// Renderer.material gives this renderer its own material instance, so other objects
    	// sharing the material do not scroll.
    	myMaterial = myRenderer.material;
    }

    // Update is called once per frame
    void Update()
    {	myMaterial.mainTextureOffset += movementSpeed * Time.deltaTime;
    }
}
