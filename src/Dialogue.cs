/*
 * Serializable dialogue data: a list of phrases before the question, the question itself, and a
 * list of strings for after it.
 */
using System.Collections.Generic;

namespace ZENTETRA
{
    [System.Serializable]
    public class Dialogue
    {
        public Question Question;
        public List<string> PhrasesBeforeQuestion = new List<string>();
        public List<string> PhrasesAfterQuestionJson = new List<string>();
    }
}
