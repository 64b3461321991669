/// <summary>
/// Which SDK the build talks to. NONE comes first so that an unset serialized field means no SDK.
/// </summary>
public enum SDKType
{
    NONE,
    AD
}
