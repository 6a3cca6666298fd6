/*
 * Adds removable glasses to a player character by swapping an attachment on the Spine skeleton's
 * "glasses" slot. The slot is looked up on Awake and again after every body-form change, since the
 * skeleton may be rebuilt; glasses come back then if the flag is set and the character is not a
 * robot driver. Two client RPCs set or clear the flag, change the attachment and raise the
 * avatar-changed notification, and dropping also spawns a falling fragment at the slot's bone.
 */
using Spine;
using UnityEngine;
using Mirror;
using NorbeVex;

using Spine.Unity;
using Spine.Unity.AttachmentTools;

public class AlphaPlayerObject : PlayerObject
{
    public bool HasGlasses { get; set; }

    /// <summary>
    /// The resource path depends on HasGlasses, so the avatar changes whenever the flag flips.
    /// </summary>
    public override Sprite Avatar => Resources.Load<Sprite>("Textures/PlayerAvatar/" +  (HasGlasses ? key : key + "NoGalsses"));
    public Sprite glassesSprite;
    public GameObject glassesFragment;

    private Slot glassSlot;

    protected override void Awake()
    {
        base.Awake();

        glassSlot = spine.Skeleton.FindSlot("glasses");
    }

    public override void SetBodyForm(BodyFormData data)
    {
        base.SetBodyForm(data);

        glassSlot = spine.Skeleton.FindSlot("glasses");

        if (HasGlasses && !IsRobotDriver)
        {
            ShowGlasses();
        }
    }

    [ClientRpc]
    public void RpcShowGlasses()
    {
        ShowGlasses();
    }

    private void ShowGlasses()
    {
        HasGlasses = true;

        // HasGlasses is set before this check, so the flag can be true even when no slot exists
        // and nothing is drawn.
        if (glassSlot == null) return;
        glassSlot.Attachment = glassesSprite.ToRegionAttachmentPMAClone(attachmentShader);

        AvatarChangedInvoke();
    }

    [ClientRpc]
    public void RpcDropGlasses()
    {
        HasGlasses = false;

        if (glassSlot == null) return;
        glassSlot.Attachment = null;

        var fragment = Instantiate(glassesFragment);
        fragment.transform.position = transform.position + new Vector3(glassSlot.Bone.X, glassSlot.Bone.Y);
        var dropObject = fragment.GetComponent<DropObject>();
        dropObject.SetDirection(new Vector3(0.5f, -1, 0));
        dropObject.transform.rotation = aimPivot.rotation;

        AvatarChangedInvoke();
    }
}
