/*
 * Turns a mesh collider on only while the player's car is within range in the horizontal plane. It
 * rechecks at intervals that grow with distance.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
public class DynamicCollider : MonoBehaviour
{
    private float timer;
    private float detectionDelay = 1;
    private Vector3 worldPos;
    private float range;
    private Color debugColor = Color.red;

    // Use this for initialization
    void Start()
    {
        this.debugColor.a = 0.3f;
        this.worldPos = this.transform.renderer.bounds.center;

        Vector3 size = this.transform.renderer.bounds.size;
        // Range is 1.5 times the largest of the bounds' width, the bounds' depth and 20. A 10 by
        // 30 object gives 30 × 1.5 = 45.
        this.range = Mathf.Max(new float[] { size.x, size.z, 20 }) * 1.5f;
        // A random first delay spreads the checks of many colliders over different frames.
        this.timer = Random.value * detectionDelay;
    }

    void OnDrawGizmos()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (timer >= detectionDelay)
        {
            if (Main.instance.carControl != null)
            {
                Vector3 dir = worldPos - Main.instance.carControl.transform.position;
                dir.y = 0;
                float mag = dir.magnitude;

                // The next check waits distance / 70 seconds, so a car 140 units away is checked
                // again after 2 s.
                this.detectionDelay = mag / 70f;

                if (mag <= this.range)
                {
                    this.collider.enabled = true;
                }
                else
                {
                    this.collider.enabled = false;
                }
            }
            this.timer = 0f;
        }
        else
        {
            this.timer += Time.deltaTime;
        }

    }
}
