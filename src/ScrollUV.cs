using UnityEngine;

public class ScrollUV : MonoBehaviour {

	private Transform transform;
	private Material m;
	private Vector2 offset;
	//the x and y scales to multiply the texture offset by
	public Vector2 offsetScale = Vector3.one;
	
	//set the transform reference and material reference
	//process offset scale parameters
	void Start () {
		transform = GetComponent<Transform>();
		m = renderer.material;
		// Dividing by the local scale makes the texture scroll at the same rate as the object
		// moves, so a wider quad does not make the pattern slide faster.
		offsetScale.x = offsetScale.x * m.GetTextureScale("_MainTex").x / transform.localScale.x;
		offsetScale.y = offsetScale.y * m.GetTextureScale("_MainTex").y / transform.localScale.y;
	}
	
	//update the material texture scale in the update
	void Update () {
		// The offset follows this object's world position.
		offset.x = transform.position.x * offsetScale.x;
		offset.y = transform.position.y * offsetScale.y;
		m.SetTextureOffset("_MainTex", offset);
	}
}
