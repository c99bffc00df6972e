/*
 * On touching a collider that carries an Enemy, takes the serialized damage off that enemy's HP.
 * Colliders without an Enemy are ignored.
 */
using UnityEngine;

namespace ZENTETRA
{
	public class Bullet : MonoBehaviour
    {
        [SerializeField]
        private int damage;
        [SerializeField]
        private BulletType type;

		private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.GetComponent<Enemy>() != null)
            {
                other.gameObject.GetComponent<Enemy>().HP -= damage;

                // Stone bullets also cut the enemy's speed to 80% for three seconds.
                if (type == BulletType.Stone)
                {
                    other.gameObject.GetComponent<Enemy>().SlowDown(0.8f, 3.0f);
                }

                // Knife bullets survive the hit and can go on to strike more enemies; every other
                // type is destroyed on its first hit.
                if (type != BulletType.Knife)
                {
                    Destroy(gameObject);
                }
            }
        }
	}
}
