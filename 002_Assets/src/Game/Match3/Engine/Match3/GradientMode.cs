/// <summary>
/// Whether a gradient spans globally or applies locally.
/// </summary>
public enum GradientMode
{
	Global,
	Local
};
