/*
 * Tracks one button, the left mouse button or joystick 1 button 0, as a per-frame state machine
 * and exposes it statically; CancelInput clears the state and can hold it at None for a time.
 */
using UnityEngine;

public class InputManager : MonoSingleton<InputManager> {
	private InputState inputState;
	private float lockedDuration;
	public static bool InputLocked{ 
		get{ return Instance.lockedDuration > 0f; } 
	}

	// Use this for initialization
	void Awake () {
		Screen.fullScreen = true;
	}
	
	// Update is called once per frame
	void Update () {
		// While locked, the state is forced to None every frame, so a press held through the lock
		// reads as a fresh Pressed afterwards.
		if(lockedDuration > 0f){
			lockedDuration -= Time.deltaTime;
			inputState = InputState.None;
			return;
		}

		// Holding moves None or Released to Pressed for one frame, then to Held; letting go gives
		// Released for one frame, then None.
		if(Input.GetMouseButton(0) || Input.GetKey(KeyCode.Joystick1Button0)){
			if(inputState == InputState.Pressed){
				inputState = InputState.Held;
			}else if(inputState != InputState.Held){
				inputState = InputState.Pressed;
			}
		}else if(inputState == InputState.Released){
			inputState = InputState.None;
		}else if(inputState != InputState.None){
			inputState = InputState.Released;
		}
	}
	
	public static void CancelInput(float duration = 0){
		Instance.inputState = InputState.None;
		Instance.lockedDuration = duration;
	}

	public static InputState GetInputState(){
		return Instance.inputState;
	}
	
	public static bool IsDown(){
		return Instance.inputState == InputState.Pressed || 
			Instance.inputState == InputState.Held;
	}
	
	public static bool IsUp(){
		return Instance.inputState == InputState.Released || 
			Instance.inputState == InputState.None;
	}
}
