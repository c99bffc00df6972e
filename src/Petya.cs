/*
 * Controls the player character, which has two modes switched by EditPlacement and GoMine. In
 * mining mode it moves with the input axes, picks an animation state and tracks the nearest
 * mineral resource its trigger overlaps. In placement mode it stands still, and the mouse either
 * places the selected tower prefab and pays its cost, or drags an existing tower. inventory holds
 * one count per MineralResourceType and is shown each frame; ChooseTowerButton and NPC also read
 * or change it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ZENTETRA
{
	public class Petya : MonoBehaviour
    {
		[SerializeField]
		private float speed;
		[SerializeField]
		private TMP_Text[] inventoryTexts;
		[SerializeField]
		private GameObject placementUI;
		[SerializeField]
		private GameObject miningUI;
		[SerializeField]
		private Transform placementCameraTransform;
		[SerializeField]
		private float minDistanceBetweenTowers;
		[SerializeField]
		private Transform towersContainer;

		/// <summary>
		/// The tower prefab selected for placement, set by ChooseTowerButton. Null means none is
		/// selected, which lets the mouse drag existing towers instead.
		/// </summary>
		public GameObject placingTower;
		private bool isDragTower;
        private bool isEditPlacement = false;

        private Camera petyaCamera;
		private GameObject nearestMineralResourceAsGameObject;
		private MineralResource nearestMineralResource;

		public int[] inventory;
		private Vector2 velocity;
		private Animator animator;
		private Rigidbody2D rb;
		private SpriteRenderer spriteRenderer;
		private List<GameObject> mineralResourcesAsGameObjects = new List<GameObject>();

		private void Start()
		{
			petyaCamera = Camera.main;
			// One slot per MineralResourceType, indexed by its int value; this replaces any
			// serialized contents.
			inventory = new int[System.Enum.GetNames(typeof(MineralResourceType)).Length];
			animator = GetComponent<Animator>();
			rb = GetComponent<Rigidbody2D>();
			spriteRenderer = GetComponent<SpriteRenderer>();
			StartCoroutine(GenerateRandomIdle());
		}

		private void Update()
		{
            if (!isEditPlacement)
            {
			    velocity = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            } else
            {
                velocity = new Vector2();
            }

			// PetyaCondition values are 0 for idle, 1 for walking and 2 for mining. Later checks
			// override earlier ones, so walking wins over mining when both apply.
			if (velocity.magnitude < 0.01)
			{
				animator.SetInteger("PetyaCondition", 0);
			}

            if (Input.GetMouseButton(0) && nearestMineralResourceAsGameObject != null && !isEditPlacement)
            {
                animator.SetInteger("PetyaCondition", 2);
            } 

            if (velocity.magnitude >= 0.01)
			{ 
				animator.SetInteger("PetyaCondition", 1);
				spriteRenderer.flipX = velocity.x < 0.0f;
            }

			// inventoryTexts needs one label per resource type, in enum order.
			for (int i = 0; i < System.Enum.GetNames(typeof(MineralResourceType)).Length; i++)
			{
				inventoryTexts[i].text = inventory[i].ToString();
			}

			// Runs in both modes, so the nearest resource is kept current even while placing.
			UpdateMineralResources();

			// Everything below runs only in placement mode.
			if (!isEditPlacement)
			{
				return;
			}

			// The converted point takes the camera's z, so the +10 added below offsets placed
			// towers forward from the camera's depth.
			Vector3 pos = petyaCamera.ScreenToWorldPoint(Input.mousePosition);
			// Colliders tagged TowerChild within minDistanceBetweenTowers of the cursor are
			// counted as towers; their parent is the tower object.
			Collider2D[] objInRange = Physics2D.OverlapCircleAll(pos, minDistanceBetweenTowers);

			int count = 0;
			GameObject nearestTower = null;

			foreach (Collider2D i in objInRange)
			{
				if (i.tag == "TowerChild")
				{
					count++;
					if (nearestTower == null)
					{
						nearestTower = i.transform.parent.gameObject;
						continue;
					}

					// Measures each candidate by its child collider's position, but the current
					// best by its parent's position.
					if ((i.transform.position - pos).magnitude < (nearestTower.transform.position - pos).magnitude)
					{
						nearestTower = i.transform.parent.gameObject;
					}
				}
			}

			if (placingTower != null)
            {
                bool canPlace = true;
                for (int i = 0; i < System.Enum.GetNames(typeof(MineralResourceType)).Length; i++)
                {
                    canPlace = placingTower.GetComponent<Tower>().cost[i] <= inventory[i] && canPlace;
                }

                // A click places a tower only if no tower is within range (count 0), a 3D ray from
                // the cursor along +z hits something, and every cost is covered.
                if (Input.GetMouseButtonDown(0) && Physics.Raycast(pos, new Vector3(0.0f, 0.0f, 1.0f)) && count == 0 && isEditPlacement && canPlace)
                {
                    GameObject placedTower = Instantiate(placingTower, towersContainer);
                    placedTower.transform.position = petyaCamera.ScreenToWorldPoint(Input.mousePosition) + new Vector3(0.0f, 0.0f, 10.0f);

                    for (int i = 0; i < System.Enum.GetNames(typeof(MineralResourceType)).Length; i++)
                    {
                        // The cost is paid per resource; for example, inventory {5,3} minus cost
                        // {2,1} leaves {3,2}.
                        inventory[i] -= placingTower.GetComponent<Tower>().cost[i];
                    }
                }
            }

			// Dragging needs exactly one tower near the cursor and no tower selected. While the
			// button is held, the tower's Animator and Tower are disabled and child 1 is shown.
			if (Input.GetMouseButton(0) && Physics.Raycast(pos, new Vector3(0.0f, 0.0f, 1.0f)) && nearestTower != null && isEditPlacement && count == 1 && placingTower == null)
			{
				nearestTower.GetComponent<Animator>().enabled = false;
				nearestTower.GetComponent<Tower>().enabled = false;
				nearestTower.transform.GetChild(1).gameObject.SetActive(true);

				nearestTower.transform.position = pos + new Vector3(0.0f, 0.0f, 10.0f);
			}

			// Releasing the button restores the Animator and Tower and hides child 1 on whichever
			// tower is nearest the cursor.
			if (!Input.GetMouseButton(0) && nearestTower != null)
			{
				nearestTower.GetComponent<Animator>().enabled = true;
				nearestTower.GetComponent<Tower>().enabled = true;
				nearestTower.transform.GetChild(1).gameObject.SetActive(false);
			}
		}

		private void FixedUpdate()
		{
			// Normalizing gives full speed for any non-zero input; for example, axes (0.3, 0.4)
			// still move at speed. Zero input stays zero.
			rb.velocity = velocity.normalized * speed;
		}

		private IEnumerator GenerateRandomIdle()
		{
			while (true)
			{
				yield return new WaitForSeconds(0.67f);
				// Feeds the RandomInt parameter a new integer from 0 to 99 every 0.67 seconds.
				animator.SetInteger("RandomInt", Random.Range(0, 100));
			}
		}

		private void UpdateMineralResources()
		{
			// Used-up resources never raise a trigger exit, so their null entries are cleared here
			// first.
			mineralResourcesAsGameObjects.RemoveAll(i => i == null);
			if (mineralResourcesAsGameObjects.Count == 0)
			{
                nearestMineralResourceAsGameObject = null;
                return;
            }

			// If the tracked nearest resource was cleared or destroyed, the search starts from the
			// first entry.
			if (nearestMineralResourceAsGameObject == null)
            {
                nearestMineralResourceAsGameObject = mineralResourcesAsGameObjects[0];
                nearestMineralResource = nearestMineralResourceAsGameObject.GetComponent<MineralResource>();
            }

            foreach (GameObject i in mineralResourcesAsGameObjects)
            {
                if ((i.transform.position - transform.position).magnitude < (nearestMineralResourceAsGameObject.transform.position - transform.position).magnitude)
                {
                    nearestMineralResourceAsGameObject = i;
                    nearestMineralResource = nearestMineralResourceAsGameObject.GetComponent<MineralResource>();
                }
            }
		}

		/// <summary>
		/// Moves one unit from the nearest resource into the inventory and plays its hit clip, or
		/// its final clip when the count reaches zero. nearestMineralResource must be set before
		/// this is called.
		/// </summary>
		private void AttackMineralResource()
		{
            nearestMineralResource.Count--;
			inventory[(int)nearestMineralResource.Type]++;

			if (nearestMineralResource.Count == 0)
			{
				nearestMineralResourceAsGameObject.GetComponent<Animation>().clip = nearestMineralResource.FinalAttackAnimation;
				nearestMineralResourceAsGameObject.GetComponent<Animation>().Play();
				mineralResourcesAsGameObjects.Remove(nearestMineralResourceAsGameObject);
				return;
			}

			if (nearestMineralResource.Count > 0)
			{
				nearestMineralResourceAsGameObject.GetComponent<Animation>().clip = nearestMineralResource.AttackAnimation;
				nearestMineralResourceAsGameObject.GetComponent<Animation>().Play();
			}
		}

		/// <summary>
		/// Enters placement mode: movement input stops, the panels swap, and the camera's Follower
		/// targets the placement view.
		/// </summary>
		public void EditPlacement()
		{
			isEditPlacement = true;
			placementUI.SetActive(isEditPlacement);
			miningUI.SetActive(!isEditPlacement);
            petyaCamera.gameObject.GetComponent<Follower>().Target = placementCameraTransform;
		}

		/// <summary>
		/// Reverses EditPlacement, so the camera follows Petya again and movement input resumes.
		/// </summary>
		public void GoMine()
		{
			isEditPlacement = false;
			placementUI.SetActive(isEditPlacement);
			miningUI.SetActive(!isEditPlacement);
			petyaCamera.gameObject.GetComponent<Follower>().Target = transform;
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			if (other.gameObject.GetComponent<MineralResource>() != null)
			{
				mineralResourcesAsGameObjects.Add(other.gameObject);

				// The nearest resource is replaced only if one is already set; otherwise
				// UpdateMineralResources fills it on the next frame.
				if (nearestMineralResourceAsGameObject != null)
				{
					if ((other.gameObject.transform.position - transform.position).magnitude < (nearestMineralResourceAsGameObject.transform.position - transform.position).magnitude)
					{
						nearestMineralResourceAsGameObject = other.gameObject;
						nearestMineralResource = nearestMineralResourceAsGameObject.GetComponent<MineralResource>();
					}
				}
			}
		}

		private void OnTriggerExit2D(Collider2D other)
		{
			if (other.gameObject.GetComponent<MineralResource>() != null)
			{
				mineralResourcesAsGameObjects.Remove(other.gameObject);
			}
		}
	}
}
