/*
 * Whenever this object is disabled during play, takes disableParticle from the pool and puts it at
 * this object's position. Disables outside play mode and a missing prefab do nothing.
 */
using UnityEngine;

public class DisableParticle : MonoBehaviour
{
    public GameObject disableParticle;

    private void OnDisable()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (disableParticle == null) {
            return;
        }

        PoolManager.SharedInstance.GetEntity(disableParticle).transform.position = transform.position;
    }
}
