/*
 * Shows progress as the fill amount of one UI image, normally from 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingBar : MonoBehaviour
{
    public Image bar;

    public void SetFillAmount(float amount)
    {
        bar.fillAmount = amount;
    }
}
