/// <summary>
/// Three-way trend value: unchanged, higher or lower.
/// </summary>
public enum IDLETREND
{
    SAME,
    HIGHER,
    LOWER
}
