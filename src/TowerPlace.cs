/*
 * Marks a spot where a tower can be built and records whether it is used.
 */
using UnityEngine;

public class TowerPlace : MonoBehaviour
{
    public bool consumed;
}
