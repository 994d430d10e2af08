/// <summary>
/// Contract exposing a single parameterless Initialize method with no return value.
/// </summary>
public interface IDynamicData {
	void Initialize();
}
