/*
 * Returns play to the basement through LogicManager when BackToBasement is invoked.
 */
using NorbeVex;
using UnityEngine;

public class EndingRoom : MonoBehaviour {
    public void BackToBasement() {
        GameManager.GetManager<LogicManager>().BackToBasement();
    }
}
