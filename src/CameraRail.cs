/// <summary>
/// The Bezier curve that the map camera follows, by each node's percent.
/// </summary>
public class CameraRail : BezierPath
{
}
