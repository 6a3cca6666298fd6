/*
 * Base component that records which creature a pet belongs to; subclasses extend SetMaster to hook
 * into that creature.
 */
using Mirror;
using UnityEngine;

public class PetObjectAddon : NetworkBehaviour
{
    [HideInInspector] 
    public CreatureObject master;

    public virtual void SetMaster(CreatureObject master)
    {
        this.master = master;
    }
}
