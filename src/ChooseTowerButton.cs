/*
 * Drives a tower selection button. A click toggles this button's tower prefab in and out of
 * Petya.placingTower, and Start fills the cost labels from the prefab's Tower.cost. Each frame,
 * Update compares that cost with Petya's inventory. It then shows the selected or unselected
 * sprite and tints the button as affordable or not. If the tower is selected but no longer
 * affordable, Update clears the selection.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZENTETRA
{
	public class ChooseTowerButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject tower;
        [SerializeField]
        private TMP_Text[] costText;
        [SerializeField]
        private Image globalColor;
        [SerializeField]
        private Color enoughColor;
        [SerializeField]
        private Color notEnoughColor;
        [SerializeField]
        private Sprite selectedSprite;
        [SerializeField]
        private Sprite unselectedSprite;

        private SpriteRenderer spriteRenderer;
        private Petya petr;

        private void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Takes the first Petya that the search returns; if the scene has none, the [0] index
            // throws.
            petr = (Petya)FindObjectsOfType(typeof(Petya))[0];
            GetComponent<Button>().onClick.AddListener(() => 
            {
                // Clicking while this tower is already selected deselects it; otherwise the
                // selection switches to this tower.
                if (petr.placingTower == tower)
                {
                    petr.placingTower = null;
                } else
                {
                    petr.placingTower = tower;
                }
            });

            // costText needs one label per MineralResourceType member, in enum order, to match the
            // Tower.cost indices.
            for (int i = 0; i < System.Enum.GetNames(typeof(MineralResourceType)).Length; i++)
            {
                costText[i].text = tower.GetComponent<Tower>().cost[i].ToString();
            }
        }

        private void Update()
        {
            bool canPlace = true;
            for (int i = 0; i < System.Enum.GetNames(typeof(MineralResourceType)).Length; i++)
            {
                // canPlace ends true only if every cost fits within the inventory. For example,
                // cost {2,0} against inventory {1,5} gives false, because 2 > 1.
                canPlace = tower.GetComponent<Tower>().cost[i] <= petr.inventory[i] && canPlace;
            }

            if (petr.placingTower == tower)
            {
                globalColor.sprite = selectedSprite;
            } else
            {
                globalColor.sprite = unselectedSprite;
            }

            if (canPlace)
            {
                globalColor.color = enoughColor;
            }
            else
            {
                // Dropping the selection here keeps an unaffordable tower from staying selected
                // for placement.
                if (petr.placingTower == tower)
                {
                    petr.placingTower = null;
                }
                globalColor.color = notEnoughColor;
            }
        }
    }
}
