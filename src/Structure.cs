/*
 * Tracks a structure's health, shows it on a slider as a fraction of maxHP, and ends the game with
 * the bad ending once it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZENTETRA
{
    public class Structure : MonoBehaviour
    {
        public int hp;
        [SerializeField]
        private int maxHP;
        [SerializeField]
        private Slider hpSlider;
        private GameOver gameOver;

        private void Start()
        {
            hp = maxHP;
            gameOver = (GameOver)FindObjectsOfType(typeof(GameOver))[0];
        }

        private void Update()
        {
            // The float cast avoids integer division, so 30 of 40 hp shows as 0.75.
            hpSlider.value = (float)hp / maxHP;
            if (hp <= 0)
            {
                gameOver.EndGame(GameOverType.Bad);
            }
        }
    }
}
