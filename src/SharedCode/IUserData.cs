/// <summary>
/// Contract exposing parameterless Initialize and Reset methods, both returning nothing.
/// </summary>
public interface IUserData {
	void Initialize();
	void Reset();
}
