/*
 * Wires a UI button so that a click passes its AnswerNumber to the assigned Talkative and then
 * moves that dialogue on to the next phrase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZENTETRA
{
    public class AnswerButton : MonoBehaviour
    {
        public int AnswerNumber;
        public Talkative Talkative;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                Click();
            });
        }

        private void Click()
        {
            Talkative.AnswerQuestion(AnswerNumber);
            Talkative.NextPhrase();
        }
    }
}
