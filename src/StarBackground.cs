using UnityEngine;

public class StarBackground : MonoBehaviour
{
    [SerializeField]
    private float textureOffsetDivider = 20f;
    private Vector2 textureOffset = new Vector2(0f, 0f);
    private Material myMaterial;
    private Rigidbody2D myPlayerRigidbody;

    public void GetMyPlayer(GameObject player)
    {
        myPlayerRigidbody = player.GetComponent<Rigidbody2D>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material gives this object its own material instance, so scrolling here leaves
        // other users of the shared material unaffected.
        myMaterial = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // Offset accumulates velocity over time, so a velocity of (10, 0) with divider 20 scrolls
        // the texture 0.5 units per second.
        textureOffset += (myPlayerRigidbody.velocity / textureOffsetDivider) * Time.deltaTime;
        myMaterial.mainTextureOffset = textureOffset;
    }
}
