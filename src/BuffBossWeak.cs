/// <summary>
/// A unique buff that only takes hold on a BossObject, putting it into weak status; OnCast still
/// returns false.
/// </summary>
public class BuffBossWeak : Buff {
    BossObject boss;

    public BuffBossWeak() {
        isUnique = true;
    }
    
    
    public override bool OnCast(CreatureObject target) {
        if (!(target is BossObject) || !base.OnCast(target)) {
            return false;
        }
        boss = target as BossObject;
        boss.EnterWeakStatus();
        return false;
    }
}
