// Stand-in for the SampleSprite quad-sprite package (a third-party Unity asset): it keeps the values it is given.
using UnityEngine;

public class SampleSprite : MonoBehaviour
{
    [SerializeField] Vector2 size = new Vector2(1, 1);
    bool pixelCorrect;

    // the package's sprite requires a renderer for its quad (RequireComponent)
    void Awake() { if (renderer == null) gameObject.AddComponent<MeshRenderer>(); }

    public Vector2 Size { get { return size; } set { size = value; } }
    public bool PixelCorrect { set { pixelCorrect = value; } }
    public void UpdateMesh() { }
}
