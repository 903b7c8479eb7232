/*
 * Produces a smoothed tilt input from the accelerometer, the mouse or the keyboard axes. The
 * static constructor picks the source from the platform. Each Refresh call blends 10% of the new
 * reading with 90% of the last filtered value and stores the result for both Acceleration and
 * TiltVector, so callers must call Refresh once per sample before they read either. On touch
 * screens the device x and y map to tilt x and z and pass through a Hermite curve scaled by the
 * sensitivity. Other sources pass the filtered value through unchanged. Reset clears the filter
 * history and recomputes the screen centre that mouse input is measured from.
 */
using UnityEngine;

public static class AcceleratorInput
{
	public enum InputTypeTag
	{
		Undefined = 0,
		Mouse,
		TouchScreen,
		Keyboard
	}
	
	//***** CONFIGURATION PARAMETER START
	public const float tiltMultiplier = 3.14f;
	//***** CONFIGURATION PARAMETER END
	
	const bool UnityRemoteUsesKeyboard = true;
	/// <summary>
	/// This is the weight given to each new sample. With a constant input of 1 starting from zero,
	/// the filtered value reads 0.1 after one Refresh and 0.19 after two.
	/// </summary>
	const float AccelerationLowPass = 0.1f;
	const float PIHalf = Mathf.PI / 2f;
	
	public static float tiltSensorSensitivity = 1f;
	public static float refreshRate = 60f;
	
	private static Vector2 screenCenter;
	
	private static Vector3 _acceleration;
	private static Vector3 _accelerationSmooth;
	private static Vector3 _accelerationPrevious = Vector3.zero;


	private static Vector3 _accelerationTiltVector = Vector3.zero;
	private static Vector3 _accelerationTiltVectorPrevious = Vector3.zero;
	
	private static InputTypeTag _inputType = InputTypeTag.TouchScreen;
	
	private static bool _polling = true;
	
	static AcceleratorInput ()
	{
	    // Mobile platforms use the accelerometer. Every other platform, the editors included,
	    // falls back to keyboard axes, so no platform selects Mouse here.
	    _inputType = InputTypeTag.TouchScreen;
	    switch(Application.platform) {
	        case RuntimePlatform.Android:
	        case RuntimePlatform.BB10Player:
	        case RuntimePlatform.IPhonePlayer:
	        case RuntimePlatform.MetroPlayerARM:
	        case RuntimePlatform.WP8Player:
	            _inputType = InputTypeTag.TouchScreen;
	            break;
	        case RuntimePlatform.WindowsEditor:
	        case RuntimePlatform.OSXEditor:
                _inputType = InputTypeTag.Keyboard;
	            break;
	        default:
		        _inputType = InputTypeTag.Keyboard;
	            break;
	    }
		
		// This asks Unity to express accelerometer readings relative to the current screen
		// orientation.
		Input.compensateSensors = true;
		// Running Reset here ensures screenCenter is set before the first mouse-based Refresh.
		Reset();
	}
	
	/// <summary>
	/// Basic layout of the projected 2-dim acceleration vector remains the same regardless of the --
	/// device orientation.
	/// </summary>
	public static bool defaultOrientation {
		get { return true; }
	}
	
	
	/// <summary>
	/// Resets initial input conditions, eg. re-calibrating the screen.
	/// </summary>
	public static void Reset ()
	{
		// Only the filter history and the tilt vector are cleared here. Acceleration keeps its old
		// value until the next Refresh.
		_accelerationPrevious = _accelerationTiltVector = Vector3.zero;
		// Integer division happens before the value is stored as a float. A 1024x768 screen gives
		// a centre of (512, 384).
		screenCenter.x = Screen.width / 2;
		screenCenter.y = Screen.height / 2;
	}
	
	
	/// <summary>
	/// Re-sample the current acceleration readings from all input sources.
	/// </summary>
	public static void Refresh ()
	{
	    switch (_inputType) {
	        case InputTypeTag.TouchScreen:
	            _acceleration = Input.acceleration * AccelerationLowPass + _accelerationPrevious * (1f - AccelerationLowPass);
                break;
	        case InputTypeTag.Mouse:
	            // The mouse offset is normalised by half the screen size, giving about -1 to 1.
	            // With the centre at 512, x = 768 reads 0.5, of which 0.05 enters the filter.
	            _acceleration.x = AccelerationLowPass * (Input.mousePosition.x - screenCenter.x) / screenCenter.x
                           + _accelerationPrevious.x * (1f - AccelerationLowPass);
	            _acceleration.y = AccelerationLowPass * (Input.mousePosition.y - screenCenter.y) / screenCenter.y
                           + _accelerationPrevious.y * (1f - AccelerationLowPass);
	            break;
	        case InputTypeTag.Keyboard:
	            // The keyboard and mouse branches update only x and y, so z keeps whatever value
	            // it held before.
	            _acceleration.x = Input.GetAxis("Horizontal") * AccelerationLowPass + _accelerationPrevious.x * (1f - AccelerationLowPass);
	            _acceleration.y = Input.GetAxis("Vertical") * AccelerationLowPass + _accelerationPrevious.y * (1f - AccelerationLowPass);
	            break;
	        default:
	            _acceleration = Vector3.zero;
	            break;
	    }
        // The filtered value becomes the history for the next Refresh's blend.
        _accelerationSmooth = _accelerationPrevious = _acceleration;
	    if (_inputType == InputTypeTag.TouchScreen) {
	        if (defaultOrientation) {
	            // The device's y axis feeds the tilt z component, and tilt y stays 0.
	            _accelerationTiltVector.x = _accelerationSmooth.x;
	            _accelerationTiltVector.y = 0;
	            _accelerationTiltVector.z = _accelerationSmooth.y;
	        } else {
	            _accelerationTiltVector.x = _accelerationSmooth.x;
	            _accelerationTiltVector.y = 0;
	            _accelerationTiltVector.z = _accelerationSmooth.y;
	        }
            // Each component's magnitude is scaled by the sensitivity and shaped by Mathfx.Hermite
            // between 0 and 1. The sign is restored afterwards, so left and right tilts stay
            // symmetric.
            _accelerationTiltVector.x = Mathf.Sign(_accelerationTiltVector.x) * Mathfx.Hermite(0f, 1f, Mathf.Abs(_accelerationTiltVector.x * tiltSensorSensitivity));
			_accelerationTiltVector.y = Mathf.Sign(_accelerationTiltVector.y) * Mathfx.Hermite(0f, 1f, Mathf.Abs(_accelerationTiltVector.y * tiltSensorSensitivity));
			_accelerationTiltVector.z = Mathf.Sign(_accelerationTiltVector.z) * Mathfx.Hermite(0f, 1f, Mathf.Abs(_accelerationTiltVector.z * tiltSensorSensitivity));
	    } else {
	        // Mouse and keyboard input reaches TiltVector unshaped.
	        _accelerationTiltVector = _accelerationSmooth;
	    }
	}
	
	
	public static Vector3 Acceleration { get { return _accelerationSmooth; }}
	
	/// 2-dimensional value vector ranged into [-1, 1]
	/// -1 is tilt to the left
	///  1 is tilt to the right
	/// 0 is neutral position
	public static Vector3 TiltVector { get { return _accelerationTiltVector; }}
	
	public static InputTypeTag InputType {
		get { return _inputType; }
		// Switching to Mouse here does not call Reset, so the screen centre from the last Reset
		// stays in use.
		set { _inputType = value; }
	}
	
}
