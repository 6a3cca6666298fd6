// Stand-in for Steamworks.NET (the SteamManager script that ships with it): plain stand-in; Steam is not running.
using UnityEngine;

/// <summary>Steam is never started here, so Initialized is always false.</summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return false; }
    }
}
