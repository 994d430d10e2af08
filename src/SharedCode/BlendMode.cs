/// <summary>
/// Six blend values, Copy at zero through Blend at five, implicitly numbered.
/// </summary>
public enum BlendMode {
	Copy,
	Multiply,
	MultiplyDouble,
	Add,
	AddSmoooth,
	Blend,
}
