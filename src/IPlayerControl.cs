/*
 * Internal command set for driving a player: move and aim take a Vector2, while every other
 * command is parameterless. Attack comes as start, repeat and end calls, and interaction and main
 * skill come as start and end pairs.
 */
using UnityEngine;

internal interface IPlayerControl
{
    void CommandMove(Vector2 direction);
    void CommandAim(Vector2 direction, bool isDir);
    void CommandAttackStart();
    void CommandAttack();
    void CommandAttackEnd();
    void CommandInteractionStart();
    void CommandInteractionEnd();
    void CommandSwitch();
    void CommandPrepair();
    void CommandMainSkillStart();
    void CommandMainSkillEnd();
    void CommandMinorSkill();
}
