using System;

/// <summary>
/// A boss teleport: shrink out, stay hidden, reappear elsewhere on the track.
/// </summary>
[Serializable]
public class TpData
{
    public enum TpType
    {
        OppositeTp,
        RandomTp
    }

    public TpType tpType;
    public float tpInTime;
    public float tpDuration;
    public float tpOutTime;
}
