/*
 * Links a pet's behaviour tree to its master. The tree stays off until SetMaster and can be
 * switched off again under named keys, turning back on only when no key holds it off. The pet is
 * teleported beside its master when the master fires OnTransmit. On the server, it is also
 * teleported every interval seconds if it stands on a cell with no terrain tile. When the master
 * is destroyed, PutBack kills the pet, returns it to the pool, unspawns it and drops both master
 * subscriptions. A grayscale copy of its material marks copied pets on clients.
 */
using System.Collections;
using BehaviorDesigner.Runtime;
using Mirror;
using NorbeVex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Tilemaps;

public class PetObjectFollowAddon : PetObjectAddon
{
    public float interval = 0.1f;
    private BehaviorTree behaviorTree;
    /// <summary>
    /// Each key set here is a reason to keep the behaviour tree off; the tree is enabled exactly
    /// when this converts to false.
    /// </summary>
    private MultiBool behaviorTreeDisable = new MultiBool();
    private float timer;
    private CreatureObject enemy;
    private Tilemap tilemap;
    
    private CreatureObject creature;
    private SkeletonAnimation spine;
    public Material copyMaterial;
    
    private void Awake()
    {
        behaviorTree = GetComponent<BehaviorTree>();
        // Starts off under "NotHaveMaster"; SetMaster clears every key to turn the tree on.
        DisableBehavior("NotHaveMaster");
        EventDispatcher.Instance.AddListener<CutscenePlayEvent>(OnCutscenePlay);
        EventDispatcher.Instance.AddListener<CutsceneEndEvent>(OnCutsceneEnd);
        
        creature = GetComponent<CreatureObject>();
        spine = GetComponent<SkeletonAnimation>();
        
        // A new Material copies the renderer's first material, so swapping the shader leaves the
        // original untouched.
        copyMaterial = new Material(creature.bodyRenderer.materials[0]);
        copyMaterial.shader = Shader.Find("Spine/Special/Skeleton Grayscale");
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<CutscenePlayEvent>(OnCutscenePlay);
        EventDispatcher.Instance.RemoveListener<CutsceneEndEvent>(OnCutsceneEnd);
        
        if (master != null)
        {
            master.OnTransmit -= OnTransmit;
            master.OnDestroyCreature -= OnMasterDead;
            master = null;
        }
    }

    private void OnEnable()
    {
        // Clears any grayscale mask set by RpcSetCopy, so a pooled pet that is enabled again
        // starts without it.
        spine.maskMaterials.materialsMaskDisabled = new Material[0];
    }
    
    public override void SetMaster(CreatureObject master)
    {
        base.SetMaster(master);
        // Clear removes all keys, including an active "Cutscene" key, so the tree runs as soon as
        // a master is assigned.
        behaviorTreeDisable.Clear();
        behaviorTree.enabled = true;
        master.OnDestroyCreature += OnMasterDead;
        master.OnTransmit += OnTransmit;
    }
    
    public void SetCopy()
    {
        creature.AddFX(GlobalConstant.KeyFXCopyPeting);
        RpcSetCopy();
    }

    [ClientRpc]
    private void RpcSetCopy()
    {
        spine.maskMaterials.materialsMaskDisabled = new Material[] { copyMaterial };
    }

    public void DisableBehavior(string key)
    {
        behaviorTreeDisable.SetTrue(key);
        behaviorTree.enabled = !behaviorTreeDisable;
        // When disabled, the creature is also put into Idle so it stops its current action.
        if (behaviorTreeDisable)
            GetComponent<CreatureObject>().Idle();
    }

    public void EnableBehavior(string key)
    {
        behaviorTreeDisable.SetFalse(key);
        behaviorTree.enabled = !behaviorTreeDisable;
    }

    private IEnumerator Transmit()
    {
        creature.SetTrail(false);
        DisableBehavior("Transmit");
        // The tree stays off for one frame, then is re-enabled before the pet is moved.
        yield return 0;
        EnableBehavior("Transmit");
        if (master != null)
        {
            // Rotating Vector3.right by a random angle about z places the pet exactly one unit
            // from its master in a random direction.
            transform.position = master.transform.position + Quaternion.Euler(0, 0, Random.Range( 0, 360)) * Vector3.right;
        }
        creature.SetTrail(true);
    }

    private void OnTransmit()
    {
        StartCoroutine(Transmit());
    }
    
    private void Update()
    {
        // Terrain checks and the teleports they trigger run only on the server.
        if (!NetworkServer.active)
            return;
        
        timer += Time.deltaTime;
        // With interval 0.1, a check runs about ten times per second, and only while a master is
        // set.
        if (timer > interval && master != null)
        {
            timer = 0;
            Check();
        }
    }

    private void Check()
    {
        // The tilemap is found lazily through the "Terrain" tag and cached; if none exists, the
        // check is skipped and retried on the next tick.
        if (tilemap == null)
        {
            GameObject terrainParent = GameObject.FindGameObjectWithTag("Terrain");
            if (terrainParent != null)
            {
                tilemap = terrainParent.GetComponentInChildren<Tilemap>();
            }
        }
        // A position whose cell has no tile counts as off the terrain, so the pet is brought back
        // to its master.
        if (tilemap != null && !tilemap.HasTile(tilemap.WorldToCell(transform.position)))
        {
            StartCoroutine(Transmit());
        }
    }
    
    private void OnCutscenePlay(CutscenePlayEvent e)
    {
        DisableBehavior("Cutscene");
    }
    
    private void OnCutsceneEnd(CutsceneEndEvent e)
    {
        EnableBehavior("Cutscene");
    }
    
    private void OnMasterDead()
    {
        PutBack();
    }

    public void PutBack()
    {
        // Unity's overloaded null check catches a call arriving after this component has been
        // destroyed.
        if (this == null)
            return;
        
        if (!NetworkServer.active)
            return;
        
        creature.Suicide();
        if (PoolManager.SharedInstance != null)
        {
            creature.Reset();
            PoolManager.SharedInstance.PutBackEntity(gameObject);
            if (isServer)
            {
                NetworkServer.UnSpawn(gameObject);
                creature.RemoveFX(GlobalConstant.KeyFXCopyPeting);
            }
        }

        // Unsubscribing here keeps a later master event from reaching a pet that has already been
        // put back.
        if (master != null)
        {
            master.OnTransmit -= OnTransmit;
            master.OnDestroyCreature -= OnMasterDead;
            master = null;
        }
    }
}
