using UnityEngine;

/// <summary>
/// The player's hearts and gold, on the main camera. Tapping a place that holds a tower selects it
/// as gradeTrf, which the grade buttons (TowerDragUI.TowerGrade) act on.
/// </summary>
public class GameBase : MonoBehaviour
{
    public int Hearts = 6;
    public GameObject[] hgrp;
    public int Gold;
    public Transform gradeTrf;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f, LayerMask.GetMask("Default"))
                && hit.transform.tag == "TowerPlace" && hit.transform.childCount > 0)
            {
                gradeTrf = hit.transform;
            }
        }
    }

    public void AddGold(int amount)
    {
        Gold += amount;
    }

    public bool WithdrawGold(int amount)
    {
        if (Gold < amount)
        {
            return false;
        }

        Gold -= amount;
        return true;
    }
}
