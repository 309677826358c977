using UnityEngine;

/// <summary>
/// A dropped bonus, tagged "Bonus". Tapping it collects its crystals.
/// </summary>
public class Bonus : MonoBehaviour
{
    public int crystals = 10;

    public void GetBonus()
    {
        PlayerPrefs.SetInt("crystals", PlayerPrefs.GetInt("crystals", 0) + crystals);
        PlayerPrefs.Save();
        FindObjectOfType<GameUI>().Collect();
        Destroy(gameObject);
    }
}
