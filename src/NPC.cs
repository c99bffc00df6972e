/*
 * Controls a friendly character. It walks down until it touches a Structure, then stops and opens
 * its Talkative dialogue at index 0. Each frame, it copies the Spawner's isTalking flag into
 * dialogTrue. Mine must be run as a coroutine. It walks a KindSceleton right to x 19 or a
 * KindWitch left to x -19, then switches to the mining animation. From then on it adds one Bone or
 * one Cristal to Petya's inventory every three seconds, holding back while a dialogue is open.
 */
using System.Collections;
using UnityEngine;

namespace ZENTETRA
{
	public class NPC : MonoBehaviour
    {
        public NPCType type;
        public float speed;
        private Animator animator;
        private Talkative dialogue;
        private bool touchedWall;
        public bool isTeamed;
        public bool isMiningResource;

        public bool dialogTrue;
        private Spawner controller;
        private Petya petr;


        private void Start()
        {
            animator = GetComponent<Animator>();
            dialogue = GetComponent<Talkative>();
            // Update reads isTalking from this Spawner every frame, so the scene needs one.
            controller = (Spawner)FindObjectOfType(typeof(Spawner));
            petr = (Petya)FindObjectOfType(typeof(Petya));

            animator.SetBool("isWalking", true);
        }

        private void Update()
        {
            if (!touchedWall) 
            {
                // Walks down in local space until the first Structure contact. Nothing here resets
                // touchedWall, so the character stays halted.
                transform.Translate(0, -(speed * Time.deltaTime), 0.0f);
            }
            if (dialogTrue != controller.isTalking)
            {
                dialogTrue = controller.isTalking;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag == "Structure")
            {
                touchedWall = true;
                Deal();
            }
        }

        public void Deal()
        {
            dialogue.StartDialogue(0);
            animator.SetBool("isWalking", false);
        }

		public IEnumerator Mine()
        {
			// Any other NPC type ends the coroutine at once, because the switch has no other case.
			switch (type)
			{
				case NPCType.KindSceleton:
                    animator.SetBool("isWalking", true);
                    // Steps right each frame until the world x reaches 19; only then does mining
                    // begin.
                    while (transform.position.x < 19)
                    {
                        print(transform.position);
                        transform.Translate(speed * Time.deltaTime, 0f, 0f);
                        print(speed * Time.deltaTime);
						yield return null;
                    }
                    isMiningResource = true;
                    animator.SetBool("isWalking", false);
                    animator.SetBool("isMining", true);

                    while (true)
                    {
                        yield return new WaitForSeconds(3.0f);
                        // While a dialogue is open, the gain waits. The pending unit is added as
                        // soon as the dialogue ends, and the next one comes three seconds later.
                        while (dialogTrue)
                        {
                            yield return null;
                        }
                        // Writes straight into Petya's inventory array, at the index of the enum
                        // value.
                        petr.inventory[(int)MineralResourceType.Bone] += 1;
                    }

                case NPCType.KindWitch:
                    animator.SetBool("isWalking", true);
                    while (transform.position.x > -19f)
                    {
                        transform.Translate(-speed * Time.deltaTime, 0.0f, 0.0f);
                        yield return null;
                    }
                    isMiningResource = true;
                    animator.SetBool("isWalking", false);
                    animator.SetBool("isMining", true);

                    while (true)
                    {
                        yield return new WaitForSeconds(3.0f);
                        while (dialogTrue)
                        {
                            yield return null;
                        }
                        petr.inventory[(int)MineralResourceType.Cristal] += 1;
                    }
			}
        }
	}
}
