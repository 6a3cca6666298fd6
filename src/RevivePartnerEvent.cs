using NorbeVex;
using UnityEngine;

/// <summary>
/// Empty event raised on the rescuer's client when a revive succeeds.
/// </summary>
public class RevivePartnerEvent : Event
{
    
}
