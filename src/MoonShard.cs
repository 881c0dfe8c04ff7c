/*
 * Scatters a shard: a random offset within spawnOffset, a random fraction of the given velocity
 * change, and a random spin angle.
 */
using UnityEngine;

public class MoonShard : BaseEntity
{
    Rigidbody rigidbody;

    public void Init(Vector3 force, float spawnOffset)
    {
        rigidbody = GetComponent<Rigidbody>();

        transform.position += (Vector3)Random.insideUnitCircle * spawnOffset;
        rigidbody.AddForce(force * Random.value, ForceMode.VelocityChange);
        rigidbody.rotation = Quaternion.Euler(0, 0, Random.value * 360);
    }
}
