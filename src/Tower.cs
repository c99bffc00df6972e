/*
 * Aims a tower at the nearest enemy inside its trigger and attacks at a fixed interval. The
 * trigger callbacks keep the target list. Update drops destroyed entries, picks the nearest target
 * and turns the sprite child toward it. The attack coroutine plays the Attack animation while a
 * target exists, and SpawnBullet launches a bullet toward the current target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZENTETRA
{
    public class Tower : MonoBehaviour
    {
        [SerializeField]
        private float attackDelay;
        [SerializeField]
        private float bulletSpeed;
        [SerializeField]
        private GameObject bullet;
        [SerializeField]
        private BulletType bulletType;

        public int[] cost;

        private GameObject sprites;
        private Animator anim;
        private Rigidbody2D rb;
        private List<GameObject> targets = new List<GameObject>();
        private GameObject nearestTarget;

        private void Start()
        {
            sprites = transform.GetChild(0).gameObject;
            anim = GetComponent<Animator>();
            rb = GetComponent<Rigidbody2D>();

            StartCoroutine(StartAttackCoroutine());
        }

        private void Update()
        {
            // Destroyed enemies compare equal to null in Unity, so they are pruned here before any
            // distance is read.
            targets.RemoveAll(target => target == null);
            if (targets.Count == 0)
            {
                nearestTarget = null;
                return;
            }
            // The previous nearest target is the starting point, and only a strictly closer target
            // replaces it.
            if (nearestTarget == null)
            {
                nearestTarget = targets[0];
            }
            foreach (GameObject target in targets)
            {
                if ((target.transform.position - transform.position).magnitude < (nearestTarget.transform.position - transform.position).magnitude)
                {
                    nearestTarget = target;
                }
            }
            // Taking −atan2(dx, dy) in degrees means a rotation of 0 points the sprite up, and a
            // target straight to the right gives −90.
            sprites.transform.eulerAngles = new Vector3(0, 0, -Mathf.Atan2((nearestTarget.transform.position - transform.position).x, (nearestTarget.transform.position - transform.position).y) / Mathf.PI * 180);
        }

        private IEnumerator StartAttackCoroutine()
        {
            // A Knife tower never enters this loop, so it never plays the attack animation from
            // here.
            while (bulletType != BulletType.Knife)
            {
                yield return new WaitUntil(() => nearestTarget != null);
                // The target is checked again after the delay, since it may have left or died in
                // the meantime.
                yield return new WaitForSeconds(attackDelay);
                if (nearestTarget != null)
                {
                    anim.Play("Base Layer.Attack");
                }
            }
        }

        private void SpawnBullet() 
        {
            if (nearestTarget == null)
            {
                return;
            }
            // The bullet is created as a child of the tower and moves at bulletSpeed toward where
            // the target is at this moment.
            Instantiate(bullet, transform).GetComponent<Rigidbody2D>().velocity = (nearestTarget.transform.position - transform.position).normalized * bulletSpeed;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.GetComponent<Enemy>() != null)
            {
                targets.Add(other.gameObject);
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            // Adds any enemy inside the trigger that is not yet in the list.
            if (other.gameObject.GetComponent<Enemy>() != null && !targets.Contains(other.gameObject))
            {
                targets.Add(other.gameObject);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.GetComponent<Enemy>() != null)
            {
                targets.Remove(other.gameObject);
            }
        }
    }
}
