/// <summary>
/// Reports a fixed SDK version string by overriding its base class's Number.
/// </summary>
public class MoPubSDKVersion : Version
{
	private const string _number = "5.4.1";

	public override string Number
	{
		get
		{
			return _number;
		}
	}
}
