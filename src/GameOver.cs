/*
 * Shows the end screen for a GameOverType. It activates the buttons, text and background, then
 * takes the background colour, text and text colour from three arrays indexed by the enum's
 * integer value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZENTETRA
{
    public class GameOver : MonoBehaviour
    {
        [SerializeField]
        private GameObject gameOverText;
        [SerializeField]
        private GameObject gameOverBackground;
        [SerializeField]
        private Color[] gameOverBackgroundColor;
        [SerializeField]
        private Color[] gameOverTextColor;
        [SerializeField]
        private string[] gameOverTextTexts;
        [SerializeField]
        private GameObject buttons;

        public void EndGame(GameOverType type)
        {
            buttons.SetActive(true);
            gameOverText.SetActive(true);
            gameOverBackground.SetActive(true);
            // Each of the three arrays needs an entry for every GameOverType value, in enum order;
            // otherwise the lookup throws.
            gameOverBackground.GetComponent<Image>().color = gameOverBackgroundColor[(int)type];
            gameOverText.GetComponent<TMP_Text>().text = gameOverTextTexts[(int)type];
            gameOverText.GetComponent<TMP_Text>().color = gameOverTextColor[(int)type];
        }
    }
}
