/*
 * Links the account panel and the main menu: BackFunction brings back the menu's main layer, and
 * DisplayFuncion opens the account view through RALLEREX.
 */
using UnityEngine;

public class RALLEREXBridge : MonoBehaviour {

    public void BackFunction()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        MenuUI mainUI = GameObject.FindObjectOfType<MenuUI>();
        mainUI.HideAll();
        mainUI.MainLayer.SetActive(true);
    }

    public void DisplayFuncion()
    {
        RALLEREX mainUI = GameObject.FindObjectOfType<RALLEREX>();
        mainUI.InitializeAccountView();
    }


}
