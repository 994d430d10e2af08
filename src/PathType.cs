/// <summary>
/// Two values, Path and Tunnel, with default underlying numbers zero and one.
/// </summary>
public enum PathType
{
	Path,
	Tunnel,
}
