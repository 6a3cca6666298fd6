/*
 * The base lootable item. It caches an optional SoundMod in Awake and plays it on loot. Info
 * returns null unless a subclass overrides it.
 */
using I2.Loc;
using UnityEngine;
 
#pragma warning disable 618
public class Item : ItemObject {
    [HideInInspector]
    public SoundMod lootSound;

    [TermsPopup]
    public string prefixTerm;
    [TermsPopup]
    public string infoTerm;

    public virtual string Info {
        get { return null; }
    }

    private void Awake() {
        lootSound = GetComponent<SoundMod>();
    }

    public override void OnLoot(HumanoidObject host) {
        base.OnLoot(host);
        if (lootSound != null) {
            lootSound.Play();
        }
    }
}
