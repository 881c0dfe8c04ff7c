/*
 * Moves a camera to follow a tracked height and a horizontal offset, stepping in LateUpdate or
 * FixedUpdate as useFixedUpdate selects. Callers feed it through SetHeight. SetEndGame switches to
 * a falling, zooming-out sequence that calls LevelManager.ResetLevel once the camera drops below
 * endStopHeight, and Reset restores the starting state.
 */
using UnityEngine;

public class VerticalFollow : MonoBehaviour {

	[HideInInspector]
	public Transform transform;
	public Camera camera;
	public Vector3 cameraOffset;
	public bool useFixedUpdate;
	private Vector3 _smoothDampVelocity;
	public float height{ get; protected set; }
	private float highestHeight;
	private float xOffset;
	private Vector3 targetPos;
	private bool endGame;
	public float endGameTimer{ get; protected set; }
	private float orthoSize;
	private float smoothDampTime;
	[HideInInspector]
	public float endStopHeight;
	private float endZoomAmount = 10f;
	
	//initialize variables
	void Awake () {
		transform = gameObject.transform;
		camera = GetComponent<Camera>();
		camera.orthographicSize = orthoSize;
	}

	public void SetOrthoSize(float size){
		camera.orthographicSize = orthoSize = size;
	}

	public void Reset(float yOffset, float orthoSize){
		height = highestHeight = 0f;
		this.orthoSize = camera.orthographicSize = orthoSize;
		cameraOffset.y = yOffset;
		xOffset = 0f;
		_smoothDampVelocity = Vector3.zero;
		endGame = false;
	}
	
	//use late update or fixed update depending on usecase
	void LateUpdate () {
		if(useFixedUpdate == false){
			updateCameraPosition(Time.deltaTime);
		}
	}
	
	void FixedUpdate () {
		if(useFixedUpdate){
			updateCameraPosition(Time.fixedDeltaTime);
		}
	}
	
	void updateCameraPosition(float dt){
		if(endGame){
			if(endGameTimer < 0.25){
				endGameTimer += dt;
			}else{
				// After 0.25 the timer grows by its own value times dt, so the fall and the zoom
				// speed up exponentially.
				endGameTimer += dt * endGameTimer;
			}
			height -= (endGameTimer * 2);
			if(transform.localPosition.y < endStopHeight){
				LevelManager.ResetLevel();
			}
			xOffset = Mathf.MoveTowards(xOffset, 0f, endGameTimer);

			camera.orthographicSize = 
				Mathf.MoveTowards(camera.orthographicSize, 
					orthoSize + endZoomAmount, endGameTimer * 0.25f);
		}
		
		targetPos = 
			cameraOffset + 
			Vector3.up * height +
			Vector3.right * (xOffset * 0.5f);

		// Passing dt as the smooth time makes the camera cover most of the gap on each step.
		transform.localPosition =
			Vector3.SmoothDamp(transform.localPosition, 
				targetPos, ref _smoothDampVelocity, dt);
	}
	
	public void SetHeight(float y, float xOffset){
		if(y < 0) y = 0;
		// Once highestHeight reaches 10, only heights above 10 are accepted. highestHeight holds
		// the previous height, so after heights 4, 12 and 15, a call with 5 leaves the height at
		// 15.
		if(highestHeight < 10f || y > 10f){
			if(height > highestHeight){
				highestHeight = height;
			}
			height = y;
		}
		
		this.xOffset = xOffset;
	}
	
	public void SetEndGame(){
		endGame = true;
		endGameTimer = 0f;
	}
}
