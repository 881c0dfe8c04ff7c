/*
 * Colors the level edges by fading one material between a blocked, a passable and an end-level
 * color, and switches the left or right edge collider on request. SetBlocked and SetEndLevel start
 * a fade from the current color, which Update runs over changeTime seconds.
 */
using UnityEngine;

public class LevelEdge : MonoSingleton<LevelEdge> {
	[SerializeField]
	private GameObject leftEdge;
	[SerializeField]
	private GameObject rightEdge;
	[SerializeField]
	private Material m;
	[SerializeField]
	private float changeTime = 0.125f;
	[SerializeField]
	private Color blockedColor;
	[SerializeField]
	private Color passableColor;
	[SerializeField]
	private Color endLevelColor;

	private bool blocked;
	private float changeTimer;
	private Color nextColor;
	private Color lastColor;

	protected override void Awake () {
		base.Awake();
		SetBlocked(true);
	}

	void Update () {
		if(changeTimer > 0.0f){
			changeTimer -= Time.deltaTime;
			// changeTimer/changeTime runs from 1 to 0, so the color starts at lastColor and ends
			// at nextColor; Lerp clamps the value when the timer dips below zero.
			m.color = 
				Color.Lerp(nextColor, lastColor, changeTimer / changeTime);
		}
	}

	public static void SetBlocked(bool blocked){
		if(Instance.blocked == blocked) return;
		Instance.blocked = blocked;
		Instance.lastColor = Instance.m.color;
		Instance.nextColor = 
			blocked ? Instance.blockedColor : Instance.passableColor;
		Instance.changeTimer = Instance.changeTime;
	}

	public static void SetEndLevel(){
		Instance.blocked = false;
		Instance.lastColor = Instance.m.color;
		Instance.nextColor = Instance.endLevelColor;
		Instance.changeTimer = Instance.changeTime;
	}

	public static bool IsBlocking(){
		// Reports blocking only once the fade to blockedColor has finished.
		return Instance.blocked && Instance.changeTimer <= 0f;
	}

	void OnDestroy () {
		m.color = Color.white;
		this.enabled = false;
	}

	public static void SetEdgeCollider(bool leftEdge, bool active){
		if(leftEdge){
			Instance.leftEdge.collider.enabled = active;   
		}else{
			Instance.rightEdge.collider.enabled = active; 
		}
	}
}
