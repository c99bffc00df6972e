/*
 * Plain, non-serializable holder that pairs a main question with answer strings and further
 * questions.
 */
using System.Collections.Generic;

namespace ZENTETRA
{
	public class DialoguePart
    {
        public Question MainQuestion;
        public List<string> Answers;
        public List<Question> SecondaryQuestion;
    }
}
