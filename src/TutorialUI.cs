using UnityEngine;

/// <summary>
/// The tutorial's steps. TowerDragUI reads currentState: at 1 only a tower can be built, at 2 the
/// first upgrade freezes time and opens tutorialD. The panel's next button closes it.
/// </summary>
public class TutorialUI : MonoBehaviour
{
    public int currentState;
    public GameObject tutorialD;

    public void Next()
    {
        FindObjectOfType<GameUI>().Click();
        tutorialD.SetActive(false);
        Time.timeScale = FindObjectOfType<GameUI>().normalTime;
        currentState++;
    }
}
