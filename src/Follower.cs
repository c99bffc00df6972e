/*
 * Makes this object follow Target within the rectangle between leftBottomCorner and rightUoCorner.
 * In absolute mode, Update places the object directly on the target's position, clamped to the
 * rectangle, at z -10. Otherwise, Update computes a velocity proportional to the offset to the
 * target, scaled by hardness, and FixedUpdate applies it to the Rigidbody2D.
 */
using UnityEngine;

namespace ZENTETRA
{
    public class Follower : MonoBehaviour
    {
        public Transform Target;
        [SerializeField]
        private float hardness;
        [SerializeField]
        private bool isAbsoluteLinking;
        [SerializeField]
        private Vector2 leftBottomCorner;
        [SerializeField]
        private Vector2 rightUoCorner;

        /// <summary>
        /// Holds a velocity in smooth mode, but a clamped position in absolute mode.
        /// </summary>
        private Vector2 velocity;
        private Rigidbody2D rb;

        private void Start()
        {
            rb = GetComponent<Rigidbody2D>();
        }

        private void Update()
        {
            if (isAbsoluteLinking)
            {
                velocity = Target.position;

                if (Target.position.x < leftBottomCorner.x)
                {
                    velocity.x = leftBottomCorner.x;
                }
                else if (Target.position.x > rightUoCorner.x)
                {
                    velocity.x = rightUoCorner.x;
                }

                if (Target.position.y < leftBottomCorner.y)
                {
                    velocity.y = leftBottomCorner.y;
                }
                else if (Target.position.y > rightUoCorner.y)
                {
                    velocity.y = rightUoCorner.y;
                }

                // z is fixed at -10 whatever the target's depth.
                transform.position = (Vector3)velocity + new Vector3(0.0f, 0.0f, -10.0f);
                return;
            }

            // The farther the target, the faster the approach; for example, an offset of 4 with
            // hardness 2 gives a speed of 8.
            velocity = (Target.position - transform.position) * hardness;

            // When the target is outside the rectangle on an axis, motion on that axis stops
            // rather than clamping; the other axis keeps following.
            if (Target.position.x < leftBottomCorner.x || Target.position.x > rightUoCorner.x)
            {
                velocity.x = 0.0f;
            }

            if (Target.position.y < leftBottomCorner.y || Target.position.y > rightUoCorner.y)
            {
                velocity.y = 0.0f;
            }
        }

        private void FixedUpdate()
        {
            if (!isAbsoluteLinking)
            {
                // Only smooth mode drives the body; absolute mode sets transform.position directly
                // in Update.
                rb.velocity = velocity;
            }
        }
    }
}
