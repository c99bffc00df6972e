/*
 * Serializable question: its text, a list of answer strings and a list of integer actions.
 */
using System.Collections.Generic;

namespace ZENTETRA
{
    [System.Serializable]
    public class Question
    {
        public string Content;
        public List<string> Answers = new List<string>();
        public List<int> Actions = new List<int>();
    }
}
