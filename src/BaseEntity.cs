/*
 * Caches the Transform, its GameObject and the first SpriteRenderer on this object or its children
 * in Awake; overrides must call base.Awake.
 */
using UnityEngine;

public class BaseEntity : MonoBehaviour
{
	[HideInInspector]public GameObject gameObject;
	[HideInInspector]public Transform transform;
    [HideInInspector]public SpriteRenderer renderer;

	protected virtual void Awake()
	{
		transform = GetComponent<Transform>();
		renderer = GetComponentInChildren<SpriteRenderer>();
		gameObject = transform.gameObject;
	}

	private void Update()
	{
		
	}
}
