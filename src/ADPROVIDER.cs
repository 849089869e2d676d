/// <summary>
/// Lists the selectable ad providers, with NONE meaning no provider.
/// </summary>
public enum ADPROVIDER
{
    NONE,
    UNITYADS,
    ADMOB
}
