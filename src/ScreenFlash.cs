using UnityEngine;

/// <summary>
/// Shows the flash object and hides it again shortly after.
/// </summary>
public class ScreenFlash : MonoBehaviour
{
    public GameObject flash;
    public float duration = 0.3f;

    private float hideAt;

    public void Flash()
    {
        flash.SetActive(true);
        hideAt = Time.realtimeSinceStartup + duration;
    }

    void Update()
    {
        if (flash.activeSelf && Time.realtimeSinceStartup >= hideAt)
        {
            flash.SetActive(false);
        }
    }
}
