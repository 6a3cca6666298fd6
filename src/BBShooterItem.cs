/*
 * On activation, spawns a networked shooter at the caster's position and makes the caster its
 * master. It sets the shooter's duration, shot count and sector count, then calls Init with the
 * caster's ID. Finally it tells clients to show a pooled summon particle at that position.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class BBShooterItem : SkillItem
{
    public GameObject bbShooterPrefab;

    public GameObject summonParticle;

    public int shootCount = 1;
    public int sectorCount = 999999;

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);
         
        Vector3 pos = caster.transform.position;

        GameObject bbShooter = Instantiate(bbShooterPrefab);
        bbShooter.transform.position = pos;
        NetworkServer.Spawn(bbShooter);

        bbShooter.GetComponent<PetObjectAddon>().SetMaster(caster);

        BBShooter s = bbShooter.GetComponent<BBShooter>();
        // The shooter lasts as long as the skill's active duration.
        s.duration = activeDuration;
        s.shootCount = shootCount;
        s.sectorCount = sectorCount;
        s.Init(caster.ID);

        RpcActive(pos);
    }

    [ClientRpc]
    private void RpcActive(Vector3 summonPos)
    {
        GameObject particleObj = PoolManager.SharedInstance.GetEntity(summonParticle);

        // If the pool returns no particle, clients show nothing and the summon itself is
        // unaffected.
        if(particleObj != null)
        {
            particleObj.transform.position = summonPos;
        }
    }
}
