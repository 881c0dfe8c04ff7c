/*
 * Keeps a singleton moon shown by the main menu: Play shows it and starts its Zoom animation only
 * when it is hidden, Stop hides it, and Init resets any child trail's colors and time.
 */
using UnityEngine;

public class UIMoon : MonoSingleton<UIMoon>
{
	private Animator animator;
	public SpriteRenderer renderer;
	private TrailManager trails;
	protected override void Awake()
	{
		base.Awake();

		animator = GetComponent<Animator>();
		renderer = GetComponentInChildren<SpriteRenderer>();
	    trails = GetComponentInChildren<TrailManager>();
	}

	public void Init()
	{
	    if (trails != null)
	    {
	        trails.ResetColors();
	        trails.ResetTrailTime(3);
	    }
	}

	private void Update()
	{
		// Copies this object's rotation to the sprite each frame.
		renderer.transform.rotation = transform.rotation;
	}

	public void Play()
	{
		if (gameObject.activeSelf == true) { return; }

		gameObject.SetActive(true);
		animator.Play("Zoom");
	}

	public void Stop()
	{
		gameObject.SetActive(false);
	}
}
