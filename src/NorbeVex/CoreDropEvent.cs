/*
 * Carries one core drop as an event: a fixed amount and world position, plus an optional
 * direction.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
namespace NorbeVex
{
  public class CoreDropEvent : Event
  {
    public readonly int amount;
    public readonly Vector3 position;
    public Vector3? direction;
    public CoreDropEvent(int amount, Vector3 position)
    {
      this.amount = amount;
      this.position = position;
    }
  }
}
