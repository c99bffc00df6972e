/*
 * Wires a UI button so that each click moves the assigned Talkative on to its next phrase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZENTETRA
{
    public class NextButton : MonoBehaviour
    {
        public Talkative Talkative;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => 
            {
                Talkative.NextPhrase();
            });
        }
    }
}
