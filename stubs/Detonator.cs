// Stand-in for the Detonator explosion package (a third-party Unity asset): only the size the game sets.
using UnityEngine;

public class Detonator : MonoBehaviour
{
    public float size = 10f;
}
