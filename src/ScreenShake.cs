/*
 * Jitters this object's local position around zero for a set time after StartShaking is called.
 */
using UnityEngine;

public class ScreenShake : BaseEntity {

	public Vector3 shakeDimensions = new Vector3(1f, 1f, 0f);
	private float magnitude;
	private float duration;
	[Range(0.0001f, 0.25f)]
	public float updatePhase = 0.125f;
	public float durationTimer;
	public float updatePhaseTimer;
	private bool shaking;
	private Vector3 target;
	
	void Update () {
		if(shaking){
			if(durationTimer > 0f){
				durationTimer -= Time.deltaTime;
				if(durationTimer <= 0f){
					magnitude = 0f;
					target = Vector3.zero;
				}else{
					updatePhaseTimer -= Time.deltaTime;
					if(updatePhaseTimer < 0f){
						updatePhaseTimer = updatePhase;
						// Every updatePhase seconds a new random offset is picked, its radius
						// shrinking with the time left and each axis scaled by shakeDimensions:
						// magnitude 2, duration 1 and 0.5 s left give radius 1.
						target = 
							Vector3.Scale(Random.onUnitSphere * 
								(magnitude * (durationTimer / duration)), 
									shakeDimensions);
					}
				}
			}else if(transform.localPosition == target){
				shaking = false;
				return;
			}
			
			// Moves at most 0.5 units per frame, and after the time runs out it keeps moving until
			// it reaches zero, then stops.
			transform.localPosition = 
				Vector3.MoveTowards(transform.localPosition, target, 0.5f);
		}
	}	
	
	public void StartShaking(float magnitude, float duration){
		shaking = true;
		this.magnitude = magnitude;
		this.duration = durationTimer = duration;
	}
}
