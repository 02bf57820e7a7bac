/// <summary>
/// Kinds of gun; NONE is the only member declared.
/// </summary>
public enum GunType
{
    NONE
}
