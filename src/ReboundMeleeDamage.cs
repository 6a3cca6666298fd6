/*
 * Adds nothing to MeleeDamage and inherits its timed hitbox, stun and rebound behaviour unchanged.
 */
using UnityEngine;

public class ReboundMeleeDamage : MeleeDamage
{

}
