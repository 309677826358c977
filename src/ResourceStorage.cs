using UnityEngine;

/// <summary>
/// Materials that mark the tower places during a drag: free (txd_pos) or taken (txd_inpos).
/// </summary>
public class ResourceStorage : MonoBehaviour
{
    public Material txd_pos;
    public Material txd_inpos;
}
