/*
 * Drives a humanoid's weapon use by binding the weapon's setup, reset, show and hide events to
 * Spine animations and by running attacks and reloads. Attack handles the four Weapon.AttackTime
 * modes; for end and endDelay it only starts a charge, which AttackEnd releases at the level read
 * from the accumulator bar. Track 1 carries the weapon pose, attack and reload animations, and
 * track 3 carries the body shake while a charge is held. Each action sets its own key in
 * doingAction, and Attack and Reload return early while doingAction tests true.
 */
using Mirror;
using Spine;
using Spine.Unity;
using System;
using UnityEngine;
using NorbeVex;

public class HumanoidAttacker {
    public event Action OnReset;
    public event Action OnAttack;
    public event Action OnReloadStart;
    public event Action OnReloadEnd;
    /// <summary>
    /// A random value appended to each action key, such as Attack plus the id.
    /// </summary>
    int id;
    bool displayAccumulator;

    MultiBool doingAction = new MultiBool();
    /// <summary>
    /// True from a successful Reload until ReloadEnd; a weapon reset checks it so that it can end
    /// the reload.
    /// </summary>
    bool reloading;
    /// <summary>
    /// True while an end or endDelay charge is held. AttackEnd ignores a release when it is false,
    /// and the endDelay pose freezes only while it is true.
    /// </summary>
    bool attacking;

    public HumanoidAttacker(bool displayAccumulator) {
        id = UnityEngine.Random.Range(-int.MaxValue, int.MaxValue);
        this.displayAccumulator = displayAccumulator;
    }

    /// <summary>
    /// Subscribes handlers to four weapon events and never removes them here, so a second Take on
    /// the same weapon adds a second set.
    /// </summary>
    public void Take(HumanoidObject creature, SkeletonAnimation spine, Weapon weapon) {
        weapon.Take();

        weapon.OnSetup += () => {
            // A hidden weapon clears track 1. Otherwise the idle pose plays, and the track is
            // cleared if that animation is missing.
            if (weapon.isHide) {
                spine.state.SetEmptyAnimation(1, 0);
            } else {
                if (SpineAnimationHelper.PlayAnimation(spine, 1, creature.GetIdleAnimation(weapon), false) == null) {
                    spine.state.SetEmptyAnimation(1, 0);
                }
            }
        };

        // The reset order is: clear the shake and weapon tracks, end any reload, notify listeners,
        // then drop the charge state and attack keys.
        weapon.OnReset += () => {
            spine.state.SetEmptyAnimation(3, 0);
            ClientManager.Instance.ClearTrack(spine, 1);
            if (reloading) {
                ReloadEnd(creature, spine, weapon);
            }
            if (OnReset != null) {
                OnReset();
            }
            ResetAttack(creature, spine);
        };

        weapon.OnShow += () => {
            if (weapon.IsSetup) {
                if (SpineAnimationHelper.PlayAnimation(spine, 1, creature.GetIdleAnimation(weapon), false) == null) {
                    spine.state.SetEmptyAnimation(1, 0);
                }
            }
        };

        weapon.OnHide += () => {
            if (weapon.IsSetup) {
                spine.state.SetEmptyAnimation(1, 0);
            }
        };
    }

    public bool CanAttack(Weapon weapon) {
        return weapon != null && weapon.CanAttack();
    }

    /// <summary>
    /// Charge modes call weapon.AttackStart from Attack instead, after the accumulator bar is
    /// shown.
    /// </summary>
    public void AttackStart(Weapon weapon) {
        if (weapon.attackTime == Weapon.AttackTime.now || weapon.attackTime == Weapon.AttackTime.delay) {
            weapon.AttackStart();
        }
    }

    public void Attack(HumanoidObject creature, SkeletonAnimation spine, Weapon weapon) {
        if (!CanAttack(weapon) || doingAction) return;

        if (weapon.attackTime == Weapon.AttackTime.now || weapon.attackTime == Weapon.AttackTime.delay) {
            // Applies a recoil push along the facing axis; for example, RecoilRatio 1 with recoil
            // 0.5 gives a force of magnitude 5.
            ClientManager.Instance.AddForce(
                creature,
                creature.faceDirection.normalized * creature.RecoilRatio * weapon.recoil * 10
            );

            TrackEntry track = SpineAnimationHelper.PlayAnimation(spine, 1, creature.GetAttackAnimation(weapon), false, isInterrupt: true);
            if (track != null) {
                if (weapon.attackTime == Weapon.AttackTime.delay) {
                    // The direction is captured now, so the hit follows the aim at the start of
                    // the attack even if the creature turns before melee_attack.
                    var dir = creature.AttackDirection;
                    track.Event += (t, e) => {
                        if (e.Data.Name == "melee_attack") {
                            WeaponAttack(creature, weapon, attackDir: dir);
                        }
                    };
                }
                // The speed is set before the entry goes to ClientManager.SetAnimation, and idle
                // is then queued to follow the attack.
                track.TimeScale = weapon.attackRateMultiple;
                ClientManager.Instance.SetAnimation(spine, track);
                SpineAnimationHelper.AddAnimation(spine, 1, creature.GetIdleAnimation(weapon), false);
            }

            if (weapon.attackTime == Weapon.AttackTime.now) {
                WeaponAttack(creature, weapon);
            } else if (weapon.attackTime == Weapon.AttackTime.delay) {
                // A delayed attack keeps its key set until its animation entry ends.
                SetDoingAction(creature, $"Attack{id}");
                track.End += x => {
                    SetNotDoingAction(creature, $"Attack{id}");
                };
            }
        }

        // In charge modes, the hold starts and the accumulator bar is shown locally and by RPC;
        // the hit itself is left to AttackEnd.
        if (weapon.attackTime == Weapon.AttackTime.end || weapon.attackTime == Weapon.AttackTime.endDelay) {
            SetDoingAction(creature, $"AttackEnd{id}");
            attacking = true;
            GameManager.GetManager<UIManager>().ShowAccumulatorBar(creature, weapon.MaxAccumulatedTime, weapon.maxAccumulatedLevel, displayAccumulator);
            ClientManager.Instance.RpcAccumulate(creature.gameObject, weapon.MaxAccumulatedTime, weapon.maxAccumulatedLevel, displayAccumulator);

            if (weapon.attackTime == Weapon.AttackTime.endDelay) {
                TrackEntry track = SpineAnimationHelper.PlayAnimation(spine, 1, creature.GetAttackAnimation(weapon), false, isInterrupt: true);
                if (track != null) {
                    track.TimeScale = weapon.attackRateMultiple;

                    // When the wind-up reaches melee_ready while the charge is still held, the
                    // track freezes at that event's time and a looping body shake plays on track 3
                    // until AttackEnd.
                    track.Event += (t, e) => {
                        if (e.Data.Name == "melee_ready" && attacking) {
                            track.TimeScale = 0;
                            track.TrackTime = e.Time;
                            ClientManager.Instance.SetAnimation(spine, track);
                            spine.state.SetAnimation(3, "body_shake_for_mix", true);
                        }
                    };

                    // When the entry ends, whether it finished or was replaced, the AttackEnd key
                    // is released and the shake stops.
                    track.End += x => {
                        SetNotDoingAction(creature, $"AttackEnd{id}");
                        spine.state.SetEmptyAnimation(3, 0);
                    };

                    // Idle is queued after the attack, or an empty animation if the idle is
                    // missing.
                    var idleTrack = spine.state.Data.SkeletonData.FindAnimation(creature.GetIdleAnimation(weapon));
                    if (idleTrack != null) {
                        spine.state.AddAnimation(1, idleTrack, false, 0);
                    } else {
                        spine.state.AddEmptyAnimation(1, 0, 0);
                    }
                }
            }

            weapon.AttackStart();
        }
    }

    public void AttackEnd(HumanoidObject creature, SkeletonAnimation spine, Weapon weapon) {
        if (weapon.attackTime == Weapon.AttackTime.end || weapon.attackTime == Weapon.AttackTime.endDelay) {
            // A release with no held charge, such as after ResetAttack, returns before
            // weapon.AttackEnd is called.
            if (!attacking) {
                return;
            }
            attacking = false;
            int level = 0;
            // Ending the bar yields the charge level reached, which becomes the accumulated level
            // of the hit.
            level = GameManager.GetManager<UIManager>().EndAccumulatorBar(creature);
            ClientManager.Instance.RpcCancelAccumulate(creature.gameObject);
            // The end mode hits at once; endDelay hits later, on the resumed animation's
            // melee_attack event.
            if (weapon.attackTime == Weapon.AttackTime.end) {
                WeaponAttack(creature, weapon, level);
            }
            ClientManager.Instance.AddForce(creature, creature.faceDirection.normalized * creature.RecoilRatio * weapon.recoil * 10);

            if (weapon.attackTime == Weapon.AttackTime.end) {
                TrackEntry track = SpineAnimationHelper.PlayAnimation(spine, 1, creature.GetAttackAnimation(weapon), false, isInterrupt: true);
                if (track != null) {
                    track.TimeScale = weapon.attackRateMultiple;
                    ClientManager.Instance.SetAnimation(spine, track);
                    spine.state.AddAnimation(1, creature.GetIdleAnimation(weapon), false, 0);
                }
                // The key is cleared here because the end mode registered no track End handler.
                SetNotDoingAction(creature, $"AttackEnd{id}");
            } else {
                // Takes the current track 1 entry, which is the frozen wind-up if nothing replaced
                // it, and resumes it at attack speed with the aim taken at release.
                TrackEntry track = spine.state.Tracks.Items[1];
                if (track != null) {
                    track.TimeScale = weapon.attackRateMultiple;
                    ClientManager.Instance.SetAnimation(spine, track);
                    var dir = creature.AttackDirection;
                    track.Event += (t, e) => {
                        if (e.Data.Name == "melee_attack") {
                            WeaponAttack(creature, weapon, level, dir);
                        }
                    };
                }
                spine.state.SetEmptyAnimation(3, 0);
            }
        }

        weapon.AttackEnd();
    }

    protected void WeaponAttack(HumanoidObject creature, Weapon weapon, int accumulatedLevel = 0, Vector3? attackDir = null) {
        weapon.Attack(creature.GetAttackInfo(accumulatedLevel, attackDir));
        if (OnAttack != null) {
            OnAttack();
        }
    }

    public bool NeedReload(Weapon weapon) {
        return weapon != null && weapon.NeedReload();
    }

    public bool Reload(HumanoidObject creature, SkeletonAnimation spine, Weapon weapon) {
        // Returns true only when the weapon accepts the reload; the weapon's callback later runs
        // ReloadEnd.
        if (doingAction) return false;

        if (weapon.Reload(() => {
            ReloadEnd(creature, spine, weapon);
        })) {
            reloading = true;
            SetDoingAction(creature, $"Reload{id}");

            string aniName = creature.GetReloadAnimation(weapon);
            TrackEntry reloadTrack = SpineAnimationHelper.PlayAnimation(spine, 1, aniName, false);
            if (reloadTrack != null) {
                var ani = spine.Skeleton.Data.FindAnimation(aniName);
                if (ani != null) {
                    // The speed makes the animation finish within the reload but never slower than
                    // normal: a 2 s animation with ReloadTime 1 gives 2.1, and a 0.5 s one gives
                    // 1.1.
                    reloadTrack.TimeScale = Mathf.Max(1f, ani.Duration / weapon.ReloadTime) + 0.1f;
                }
                ClientManager.Instance.SetAnimation(spine, reloadTrack);
                SpineAnimationHelper.AddAnimation(spine, 1, creature.GetIdleAnimation(weapon), false, 0);
            }

            if (weapon.ReloadTime > 0 && OnReloadStart != null) {
                OnReloadStart();
            }
            return true;
        }
        return false;
    }

    public void ReloadEnd(HumanoidObject creature, SkeletonAnimation spine, Weapon weapon) {
        reloading = false;
        weapon.StopReload();
        SetNotDoingAction(creature, $"Reload{id}");

        // Restores normal speed in case the sped-up reload animation is still on track 1.
        var track = spine.state.GetCurrent(1);
        if (track != null) {
            track.TimeScale = 1f;
            ClientManager.Instance.SetAnimation(spine, track);
        }
        if (OnReloadEnd != null) {
            OnReloadEnd();
        }
    }

    /// <summary>
    /// Clears the accumulator bar locally and by RPC and releases both attack keys; the Reload key
    /// is left alone.
    /// </summary>
    public void ResetAttack(HumanoidObject creature, SkeletonAnimation spine) {
        GameManager.GetManager<UIManager>().EndAccumulatorBar(creature);
        ClientManager.Instance.RpcCancelAccumulate(creature.gameObject);
        attacking = false;
        SetNotDoingAction(creature, $"Attack{id}");
        SetNotDoingAction(creature, $"AttackEnd{id}");
    }

    private void SetDoingAction(HumanoidObject creature, string key) {
        doingAction.SetTrue(key);
    }

    private void SetNotDoingAction(HumanoidObject creature, string key) {
        doingAction.SetFalse(key);
    }
}
