/*
 * Leaves its object active only when the hard mode degree reaches degree.
 */
using NorbeVex;
using UnityEngine;

public class HardModeOnly : MonoBehaviour
{
    public int degree = 1;

    void Awake()
    {
        var logicManager = GameManager.GetManager<LogicManager>();
        gameObject.SetActive(logicManager.HardModeDegree >= degree);
    }
}
