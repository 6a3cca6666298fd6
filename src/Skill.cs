/*
 * Base skill with two empty cast overloads, one of them taking the caster, for subclasses to
 * override.
 */
using UnityEngine;

public class Skill 
{
    public virtual void Cast()
    {

    }
    public virtual void Cast(CreatureObject caster)
    {

    }
}
