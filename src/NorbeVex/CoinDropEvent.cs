/*
 * Carries one coin drop as an event: a fixed amount and world position, plus an optional direction
 * and three drop flags.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
namespace NorbeVex
{
  public class CoinDropEvent : Event
  {
    public readonly int amount;
    public readonly Vector3 position;
    public Vector3? direction;
    public bool isDropFromPlayer;
    public bool isDropAlone;
    public bool isDropFixed;
    public CoinDropEvent(int amount, Vector3 position)
    {
      this.amount = amount;
      this.position = position;
    }
  }
}
