/// <summary>
/// Holds a name together with an array of string parameters.
/// </summary>
public class NotificationContainer
{
	public string name;
	public string[] parameters;
}
