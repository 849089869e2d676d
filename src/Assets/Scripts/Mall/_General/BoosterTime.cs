/// <summary>
/// Serializable record of a boost: timestamp string, duration and factor.
/// </summary>
[System.Serializable]
public class BoosterTime
{
    public string timestamp;
    public int duration;
    public int factor;
}
