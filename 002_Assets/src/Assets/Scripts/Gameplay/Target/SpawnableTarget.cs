using System;

/// <summary>
/// A target of a stage and where it may spawn along its side of the track (0 = the side's start, 1 = its end).
/// </summary>
[Serializable]
public class SpawnableTarget
{
    public Target prefab;
    public float minSpawn;
    public float maxSpawn;
}
