/*
 * Returns one cached Path per id, built from its PathData on first request through the base
 * GetInstance.
 */
using System.Collections.Generic;

public class PathManager : Manager<PathData, PathManager>
{
	private Dictionary<string, Path> mPaths = new Dictionary<string, Path>();

	public new Path Get(string id)
	{
		return GetInstance(id, mPaths);
	}
}
