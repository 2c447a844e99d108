/// <summary>
/// Haptic styles: three impact strengths and three notification outcomes.
/// </summary>
public enum TapticModel
{
    heavy,
    medium,
    light,
	success,
	warning,
	error
}
