/*
 * Serializable pair of a LevelCategory value and a Color.
 */
using NorbeVex;
using System;
using UnityEngine;

[Serializable]
public class FogSetting
{
    public LevelCategory levelType;
    public Color color;
}
