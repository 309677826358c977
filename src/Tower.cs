using UnityEngine;

/// <summary>
/// A built tower. Its look is the upgrade prefab of its grade, put under it as TowerDragUI.TowerGrade
/// does on an upgrade.
/// </summary>
public class Tower : MonoBehaviour
{
    public int TowerBaseId;
    public int GradeId;
    public float posY;

    void Start()
    {
        GameObject result = (GameObject)Instantiate(Resources.Load("Upgrades/upgrade_" + TowerBaseId + "_" + GradeId));
        result.transform.parent = transform;
        result.transform.position = transform.position;
        result.transform.localPosition = new Vector3(result.transform.localPosition.x, posY, result.transform.localPosition.z);
    }
}
