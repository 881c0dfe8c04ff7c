using UnityEngine;

public class ScrollUVFromTarget : MonoBehaviour {

	public Transform target;
	private Transform transform;
	//the x and y scales to multiply the texture offset by
	public Vector2 offsetScale = Vector3.one;
	private Vector2 offset;
	public Material currentMaterial{ get; private set; }
	//set the transform reference and material reference
	//process offset scale parameters
	void Start () {
		transform = GetComponent<Transform>();
		currentMaterial = renderer.material;
		// Same conversion as ScrollUV: the texture scale is divided by this quad's local scale so
		// the scroll matches world movement.
		offsetScale.x = offsetScale.x * 
			currentMaterial.GetTextureScale("_MainTex").x / 
				transform.localScale.x;
		offsetScale.y = offsetScale.y * 
			currentMaterial.GetTextureScale("_MainTex").y / 
				transform.localScale.y;
	}
	
	//update the material texture scale in the update
	void Update () {
		// The offset comes from the target's position, not this object's, so the target must be
		// assigned before the first Update.
		offset.x = target.position.x * offsetScale.x;
		offset.y = target.position.y * offsetScale.y;
		currentMaterial.SetTextureOffset("_MainTex", offset);
	}
}
