/*
 * Deactivates itself delay seconds after each enable, first raising OnGrowEnd once and clearing
 * its subscribers so they never fire again.
 */
using UnityEngine;

//小草
public class TreeMomLittleGrass : MonoBehaviour
{
    public float delay = 1.16f;
    private float timer;

    public event System.Action OnGrowEnd;

    private void OnEnable()
    {
        timer = 0;
    }

    private void Update()
    {
        timer += Time.deltaTime;

        if (timer > delay)
        {
            if (OnGrowEnd != null)
            {
                OnGrowEnd();
                OnGrowEnd = null;
            }

            gameObject.SetActive(false);
        }
    }
}
