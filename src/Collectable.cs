/*
 * A pickup that, when a moon's trigger enters it, hides itself, plays its child particles and
 * deactivates once they stop, then tells the moon so it can award coins and score.
 */
using UnityEngine;

public class Collectable : BaseEntity
{
	ParticleSystem particles;
	
	protected virtual void Start()
	{
		particles = GetComponentInChildren<ParticleSystem>();
	}
	
	public virtual void Colected()
	{
		if (particles == null)
		{
			gameObject.SetActive(false);
			return;
		}
		particles.Play(true);
		renderer.enabled = false;
		
		// Disabling the collider keeps the pickup from being collected twice while particles play.
		collider.enabled = false;
	}
	
	protected virtual void Update()
	{
		if (!renderer.enabled && particles.isStopped)
        {
            gameObject.SetActive(false);
        }
	}
	
	protected virtual void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.layer == Layers.Moon)
		{
			Colected();
			c.GetComponent<BaseMoon>().CollectableCollected(this);
		}
	}
}
