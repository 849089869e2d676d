/// <summary>
/// Implemented by types that can be set to a given level through one int call.
/// </summary>
public interface IMultiLevel
{
	void SetMultiLevel(int pLevel);
}
