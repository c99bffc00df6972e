/*
 * Controls an enemy unit. It walks down until it touches an object tagged Structure, then stops
 * and damages the scene's Structure on a repeating timer. Damage and period depend on the
 * MonsterType. HP starts at maxHP, and the object is destroyed in the first Update in which HP is
 * zero or below. Bullets lower HP directly, and SlowDown scales the speed for a set time.
 */
using System.Collections;
using UnityEngine;

namespace ZENTETRA
{
	public class Enemy : MonoBehaviour
    {
        public float speed;
        internal GameObject controller;

        [SerializeField]
        private MonsterType type;
        [SerializeField]
        private bool isAttacking;
        [SerializeField]
        private int maxHP;

        public int HP;

        private Structure structure;
        private Animator animator;

        private void Start()
        {
            // Resets HP from maxHP, so each instance starts at full health whatever value HP was
            // serialized with.
            HP = maxHP;
            animator = GetComponent<Animator>();
            // Attacks always hit this Structure found at Start, not the collider that was touched.
            structure = FindObjectOfType<Structure>();
        }

        private void Update()
        {
            if (!isAttacking)
            {
                // Translate works in local space, so the enemy moves down along its own rotation
                // at speed units per second.
                transform.Translate(0.0f, -speed * Time.deltaTime, 0.0f);
            }

            if (HP <= 0)
            {
                Destroy(gameObject);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag == "Structure")
            {
                // Each type sets its damage and period; for example, a Zombie deals 2 every 3
                // seconds. A type not listed here starts no attack.
                switch (type)
                {
                    case MonsterType.Zombie:
                        StartCoroutine(Attack(2, 3.0f));
                        break;
                    case MonsterType.Sceleton:
                        StartCoroutine(Attack(1, 1.0f));
                        break;
                    case MonsterType.Witch:
                        StartCoroutine(Attack(4, 5.0f));
                        break;
                    case MonsterType.Slime:
                        StartCoroutine(Attack(3, 4.0f));
                        break;
                    case MonsterType.DarkMage:
                        StartCoroutine(Attack(7, 10.0f));
                        break;
                }
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (!isAttacking && other.gameObject.tag == "Structure")
            {
                // Once this is set, movement stops. Nothing in this class sets it back to false.
                isAttacking = true;
            }
        }

        public void SlowDown(float multiplier, float time)
        {
            StartCoroutine(SlowDownCoroutine(multiplier, time));
        }

        private IEnumerator Attack(int damage, float period)
        {
            // The first hit comes after a tenth of the period (0.3 s for a Zombie); later hits
            // come one full period apart.
            yield return new WaitForSeconds(period * 0.1f);

            while (true)
            {
                if (isAttacking)
                {
                    // Restarts the state named after the type, for example "Base Layer.Zombie
                    // Attacking", from its beginning on layer 0.
                    animator.Play("Base Layer." + type.ToString() + " Attacking", 0, 0.0f);
                    structure.hp -= damage;
                    yield return new WaitForSeconds(period);
                }
            }
        }

        /// <summary>
        /// The multiplier is divided out again after the delay, so overlapping slow-downs stack and
        /// the speed is whole again once all of them have ended.
        /// </summary>
        private IEnumerator SlowDownCoroutine(float multiplier, float time)
        {
            this.speed *= multiplier;
            yield return new WaitForSeconds(time);
            this.speed /= multiplier;
        }
    }
}
