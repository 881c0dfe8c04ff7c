/*
 * Shows a bar at a stored height and animates it toward new heights over one second; Awake keeps
 * the starting x and z and hides the bar through Init(0).
 */
using UnityEngine;

public class HighscoreBar : BaseEntity {

	[SerializeField]
	private AnimationCurve moveCurve;
	private Vector3 startHeight;
	private Vector3 targetHeight;
	private float moveTimer;

	protected override void Awake () {
		base.Awake(); 
		startHeight = targetHeight = transform.localPosition;
		Init(0f); 
	}

	public void Init(float height){
		startHeight.y = targetHeight.y = height;
		transform.localPosition = startHeight;
		gameObject.SetActive(height > 0f);
	}

	void Update(){
		if(moveTimer > 0f){
			moveTimer -= Time.deltaTime;
			// moveTimer falls from 1 to 0, so moveCurve is sampled backwards and its output is the
			// blend toward targetHeight; the last step snaps exactly to the target.
			transform.localPosition = 
				Vector3.Lerp(startHeight, targetHeight, 
					moveCurve.Evaluate(moveTimer));
			if(moveTimer <= 0f) {
				transform.localPosition = targetHeight;
			}
		}
	}
	
	public void SetNewHeight(float height, bool overrideLower){
		// Lower heights are ignored unless overrideLower is set, and any accepted move shows the
		// bar, even at height 0.
		if(overrideLower || height > transform.localPosition.y){
			startHeight.y = transform.localPosition.y;
			targetHeight.y = height;
			moveTimer = 1f;
			gameObject.SetActive(true);
		}
	}

}
