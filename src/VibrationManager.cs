using UnityEngine;
using TapticPlugin;

/// <summary>
/// Plays a haptic for a TapticModel, only while vibration is on in the settings.
/// </summary>
public class VibrationManager : MonoBehaviour
{
	public static VibrationManager _instance;

	void Awake()
	{
		_instance = this;
	}

	public void Vibrate(TapticModel model)
	{
		if (!GameMaster.vibration)
			return;

		switch (model)
		{
			case TapticModel.heavy: TapticManager.Impact(ImpactFeedback.Heavy); break;
			case TapticModel.medium: TapticManager.Impact(ImpactFeedback.Midium); break;
			case TapticModel.light: TapticManager.Impact(ImpactFeedback.Light); break;
			case TapticModel.success: TapticManager.Notification(NotificationFeedback.Success); break;
			case TapticModel.warning: TapticManager.Notification(NotificationFeedback.Warning); break;
			case TapticModel.error: TapticManager.Notification(NotificationFeedback.Error); break;
		}
	}
}
