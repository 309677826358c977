using UnityEngine;

/// <summary>
/// Shared touch state: DragConsumed is set while a tower is being dragged from its button.
/// </summary>
public class TouchBridge : MonoBehaviour
{
    public bool DragConsumed;
    public float tsTime;
}
