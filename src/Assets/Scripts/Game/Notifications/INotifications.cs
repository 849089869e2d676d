/// <summary>
/// Contract with one Init method that takes optional string parameters, null by default.
/// </summary>
public interface INotifications
{
	void Init(string[] pParameters = null);
}
