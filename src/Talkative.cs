/*
 * Shows a scripted dialogue on a child canvas. Phrases are typed out letter by letter, an optional
 * question offers generated answer buttons, and the chosen answer runs an action and selects
 * follow-up phrases. Start loads the dialogues from JSON text assets named by a base name plus an
 * index. StartDialogueCoroutine is a state machine driven by currentPhraseNumber, which NextPhrase
 * advances, and EndDialogue shrinks the canvas and clears the spawner's isTalking flag. The action
 * methods at the end are chosen by index, and those that remove this object wait for
 * canBeDestroyed, which EndDialogue sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZENTETRA
{
    /// <summary>
    /// Signature of the parameterless actions that a question's answer can trigger.
    /// </summary>
    [System.Serializable]
    public delegate void QuestionAction();

    public class Talkative : MonoBehaviour
    {
        private List<Dialogue> dialogues = new List<Dialogue>();
        private List<GameObject> buttons = new List<GameObject>();

        [SerializeField]
        private string dialoguesJsonFileName; 

        [SerializeField]
        private TMP_Text phrasesText; 

        [SerializeField]
        private string talkingName; 

        [SerializeField]
        private TMP_Text talkingNameText; 

        [SerializeField]
        private GameObject answerButton; 

        [SerializeField]
        private float answerButtonWidth; 
        [SerializeField]
        private float answerButtonDX; 
        [SerializeField]
        private float answerButtonOffsetX; 
        [SerializeField]
        private float answerButtonHeight; 
        [SerializeField]
        private float answerButtonY; 

        [SerializeField]
        private float canvasAppearTime; 

        [SerializeField]
        private float textAppearTime; 

        [SerializeField]
        private float nextButtonTextAppearTime; 

        [SerializeField]
        private string nextButtonTextText; 

        [SerializeField]
        private string endDialogueButtonTextText; 

        [SerializeField]
        private float answerTextAppearTime; 

        [SerializeField]
        private int dialoguesCount; 

        private List<string> currentDialoguePhrasesAfterQuestion;

        /// <summary>
        /// Actions by id; Question.Actions stores these ids, so the order of the list built in
        /// Start must not change.
        /// </summary>
        public List<QuestionAction> questionActionsByItNumber; 

        private Vector3 canvasStartScale; 
        private RectTransform canvasRectTransform; 
        private Dialogue currentDialogue; 
        private GameObject canvas; 
        private GameObject nextButton; 
        private TMP_Text nextButtonText; 
        /// <summary>
        /// NextPhrase advances currentPhraseNumber, and currentPhraseNumberCoroutine holds the step
        /// the coroutine last handled; when the two differ, the coroutine shows the next step.
        /// </summary>
        private int currentPhraseNumber; 
        private int currentPhraseNumberCoroutine; 

        public int AnswerNumber; 

        private Petya petr;
        private Spawner Controller;
        /// <summary>
        /// Set once the closing animation has finished; the removal coroutines wait for it.
        /// </summary>
        private bool canBeDestroyed; 
        private GameOver gameOver; 
        /// <summary>
        /// Kept so that EndDialogue can stop the phrase loop.
        /// </summary>
        private Coroutine dialogueCoroutine;
        #region Диалог
        private void Start()
        {
            Controller = (Spawner)FindObjectOfType(typeof(Spawner));
            petr = (Petya)FindObjectOfType(typeof(Petya));
            gameOver = (GameOver)FindObjectOfType(typeof(GameOver));

            // The index in this list is the action id: 0 does nothing, and 5 is TeamWithWitch,
            // which AnswerQuestion handles separately.
            questionActionsByItNumber = new List<QuestionAction>() { Plug,
                                                                     Run, DestroySkeleton,
                                                                     TeamWithSceleton, DestroyWitch,
                                                                     TeamWithWitch, AttemptToPlaguePetya};
            for (int i = 0; i < dialoguesCount; i++)
            {
                // Loads the text assets named dialoguesJsonFileName followed by 0, 1 and so on up
                // to dialoguesCount − 1.
                dialogues.Add(JsonUtility.FromJson<Dialogue>(Resources.Load<TextAsset>(dialoguesJsonFileName + i).text));
            }

            // Requires a child that has a Canvas; the first such child is used, and its first
            // child with NextButton becomes the next button.
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.GetComponent<Canvas>() != null)
                {
                    canvas = transform.GetChild(i).gameObject;
                    break;
                }
            }

            for (int i = 0; i < canvas.transform.childCount; i++)
            {
                if (canvas.transform.GetChild(i).gameObject.GetComponent<NextButton>() != null)
                {
                    nextButton = canvas.transform.GetChild(i).gameObject;
                    break;
                }
            }

            nextButton.GetComponent<NextButton>().Talkative = this;

            // The next button's label is taken from its first child.
            nextButtonText = nextButton.transform.GetChild(0).gameObject.GetComponent<TMP_Text>();

            canvasRectTransform = canvas.GetComponent<RectTransform>();
            // The original scale is the end point of the grow animation and the starting point of
            // the shrink animation.
            canvasStartScale = canvasRectTransform.localScale;
        }

        public void StartDialogue(int dialogueNumber)
        {
            dialogueCoroutine = StartCoroutine(StartDialogueCoroutine(dialogueNumber));
        }

        private IEnumerator StartDialogueCoroutine(int dialogueNumber)
        {
            // Waits because Controller is found in Start, which may not have run yet when the
            // dialogue is requested.
            yield return new WaitUntil(() => Controller != null);
            Controller.isTalking = true;
            canvasRectTransform.localScale = new Vector3();
            canvas.SetActive(true);
            // A dialogue without a question hides the next button when it ends, so it is shown
            // again here.
            nextButton.SetActive(true);
            talkingNameText.text = talkingName;
            for (float t = 0; t < canvasAppearTime; t += Time.deltaTime)
            {
                // The eased factor (sin(π·t/T − π/2) + 1) / 2 rises from 0 at t = 0, through 0.5
                // at half time, to 1 at the end.
                canvasRectTransform.localScale = canvasStartScale * (Mathf.Sin((t / canvasAppearTime * Mathf.PI) - (0.5f * Mathf.PI)) + 1) / 2;
                yield return null;
            }
            // Snaps to the exact scale, because the last frame's t stays below canvasAppearTime.
            canvasRectTransform.localScale = canvasStartScale;
            currentDialogue = dialogues[dialogueNumber];
            // Starting at −1 lets the first wait pass at once, so phrase 0 appears without a
            // click.
            currentPhraseNumberCoroutine = -1;
            currentPhraseNumber = 0;
            AnswerNumber = 0;
            while (true)
            {
                // Each later step waits for NextPhrase to change currentPhraseNumber.
                yield return new WaitUntil(() => !(currentPhraseNumberCoroutine == currentPhraseNumber));
                currentPhraseNumberCoroutine = currentPhraseNumber;
                if (currentPhraseNumber < currentDialogue.PhrasesBeforeQuestion.Count)
                {
                    nextButtonText.text = string.Empty;
                    nextButton.GetComponent<Button>().interactable = false;
                    // Loops up to Length inclusive so the last substring is the whole phrase; a
                    // 4-letter phrase takes 5 steps of textAppearTime.
                    for (int j = 0; j < currentDialogue.PhrasesBeforeQuestion[currentPhraseNumber].Length + 1; j++)
                    {
                        phrasesText.text = currentDialogue.PhrasesBeforeQuestion[currentPhraseNumber].Substring(0, j);
                        yield return new WaitForSeconds(textAppearTime);
                    }
                    // In a dialogue with no question, the last phrase gets the end label instead
                    // of the next label.
                    if (currentDialogue.Question.Content == string.Empty && currentPhraseNumber == currentDialogue.PhrasesBeforeQuestion.Count - 1)
                    {
                        for (int j = 0; j < endDialogueButtonTextText.Length + 1; j++)
                        {
                            nextButtonText.text = endDialogueButtonTextText.Substring(0, j);
                            yield return new WaitForSeconds(nextButtonTextAppearTime);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < nextButtonTextText.Length + 1; j++)
                        {
                            nextButtonText.text = nextButtonTextText.Substring(0, j);
                            yield return new WaitForSeconds(nextButtonTextAppearTime);
                        }
                    }
                    // The button is enabled only after its label is typed, so no click can advance
                    // during typing.
                    nextButton.GetComponent<Button>().interactable = true;  
                }
                else if (currentPhraseNumber == currentDialogue.PhrasesBeforeQuestion.Count) 
                {
                    // With no question the dialogue ends here. Otherwise the question is typed and
                    // the next button stays hidden until AnswerQuestion shows it again.
                    if (currentDialogue.Question.Content == string.Empty)
                    {
                        StartCoroutine(EndDialogue(dialogueNumber));
                    }
                    nextButtonText.text = string.Empty;
                    nextButton.SetActive(false);
                    for (int j = 0; j < currentDialogue.Question.Content.Length + 1; j++) 
                    {
                        phrasesText.text = currentDialogue.Question.Content.Substring(0, j);
                        yield return new WaitForSeconds(textAppearTime);
                    }
                    for (int i = 0; i < currentDialogue.Question.Answers.Count; i++)
                    {
                        buttons.Add(Instantiate(answerButton, canvas.transform));
                        // Anchors centre each button at x = answerButtonDX·(i − n/2) +
                        // answerButtonOffsetX, sized by the given width and height; for 3 answers,
                        // DX 0.3 and offset 0.5, the centres are 0.05, 0.35 and 0.65.
                        buttons[i].GetComponent<RectTransform>().anchorMin = new Vector2(answerButtonDX * (i - currentDialogue.Question.Answers.Count / 2f) + answerButtonOffsetX - answerButtonWidth / 2, answerButtonY - answerButtonHeight / 2);
                        buttons[i].GetComponent<RectTransform>().anchorMax = new Vector2(answerButtonDX * (i - currentDialogue.Question.Answers.Count / 2f) + answerButtonOffsetX + answerButtonWidth / 2, answerButtonY + answerButtonHeight / 2);
                        // Each button gets its answer index and a reference to this component.
                        buttons[i].AddComponent<AnswerButton>().AnswerNumber = i;
                        buttons[i].GetComponent<AnswerButton>().Talkative = this;

                        TMP_Text buttonText = buttons[i].transform.GetChild(0).gameObject.GetComponent<TMP_Text>();

                        for (int j = 0; j < currentDialogue.Question.Answers[i].Length + 1; j++)
                        {
                            buttonText.text = currentDialogue.Question.Answers[i].Substring(0, j);
                            yield return new WaitForSeconds(textAppearTime);
                        }
                    }
                }
                else if (currentDialoguePhrasesAfterQuestion.Count != 0 && currentDialoguePhrasesAfterQuestion.Count >= currentPhraseNumber - currentDialogue.PhrasesBeforeQuestion.Count)
                {
                    nextButtonText.text = string.Empty;
                    nextButton.GetComponent<Button>().interactable = false;

                    // Step k = currentPhraseNumber − PhrasesBeforeQuestion.Count shows follow-up
                    // phrase k − 1: with 2 phrases before and 3 after, steps 3, 4 and 5 show
                    // phrases 0, 1 and 2, and step 6 ends the dialogue.
                    for (int j = 0; j < currentDialoguePhrasesAfterQuestion[currentPhraseNumber - currentDialogue.PhrasesBeforeQuestion.Count - 1].Length + 1; j++)
                    {
                        phrasesText.text = currentDialoguePhrasesAfterQuestion[currentPhraseNumber - currentDialogue.PhrasesBeforeQuestion.Count - 1].Substring(0, j);
                        yield return new WaitForSeconds(textAppearTime);
                    }
                    // The last follow-up phrase gets the end label.
                    if (currentDialoguePhrasesAfterQuestion.Count == currentPhraseNumber - currentDialogue.PhrasesBeforeQuestion.Count)
                    {
                        for (int j = 0; j < endDialogueButtonTextText.Length + 1; j++)
                        {
                            nextButtonText.text = endDialogueButtonTextText.Substring(0, j);
                            yield return new WaitForSeconds(nextButtonTextAppearTime);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < nextButtonTextText.Length + 1; j++)
                        {
                            nextButtonText.text = nextButtonTextText.Substring(0, j);
                            yield return new WaitForSeconds(nextButtonTextAppearTime);
                        }
                    }
                    nextButton.GetComponent<Button>().interactable = true;
                }
                else
                {
                    // Past the last follow-up phrase, or when there are none, the dialogue closes.
                    StartCoroutine(EndDialogue(dialogueNumber));
                }
            }
        }

        /// <summary>
        /// Changing this counter is the only input the phrase loop waits on.
        /// </summary>
        public void NextPhrase() 
        {
            currentPhraseNumber++;
        }

        /// <summary>
        /// Runs the action whose id is stored for this answer, removes the answer buttons, shows
        /// the next button and loads that answer's follow-up phrases from PhrasesAfterQuestionJson.
        /// </summary>
        public void AnswerQuestion(int answerNumber) 
        {
            AnswerNumber = answerNumber;
            // Answers beyond the Actions list trigger no action.
            if (currentDialogue.Question.Actions.Count >= AnswerNumber + 1)
            {
                questionActionsByItNumber[currentDialogue.Question.Actions[answerNumber]].Invoke();
            }
            for (int i = 0; i < currentDialogue.Question.Answers.Count; i++)
            {
                Destroy(buttons[i]);
            }
            buttons.Clear();
            nextButton.SetActive(true);
            // Action 5 is TeamWithWitch. Its coroutine has already set the follow-up phrases
            // before its first yield, so they are left as they are.
            if (currentDialogue.Question.Actions.Count >= AnswerNumber + 1 && currentDialogue.Question.Actions[answerNumber] == 5) 
            {
                return;
            }
            currentDialoguePhrasesAfterQuestion = JsonUtility.FromJson<SerializableList<string>>(currentDialogue.PhrasesAfterQuestionJson[answerNumber]).List;
        }

        /// <summary>
        /// Stops the phrase loop, then plays the grow animation in reverse: the factor (sin(π/2 −
        /// π·t/T) + 1) / 2 falls from 1 to 0.
        /// </summary>
        public IEnumerator EndDialogue(int dialogueNumber) 
        {
            if (dialogueCoroutine != null)
            {
                StopCoroutine(dialogueCoroutine);
            }
            for (float t = 0; t < canvasAppearTime; t += Time.deltaTime)
            {
                canvasRectTransform.localScale = canvasStartScale * (Mathf.Sin((0.5f * Mathf.PI) - (t / canvasAppearTime * Mathf.PI)) + 1) / 2;
                yield return null;
            }
            canvas.SetActive(false);
            // Clearing isTalking resumes Spawner.Gaming, and canBeDestroyed releases any pending
            // removal of this object.
            Controller.isTalking = false;
            canBeDestroyed = true;
        }
        #endregion
        public void Plug() 
        {

        }
        /// <summary>
        /// Moves this object 2 units along x.
        /// </summary>
        public void Run()
        {
            transform.position += new Vector3(2, 0, 0);
        }
        public void DestroySkeleton()
        {
            StartCoroutine(DestroySceletonCoroutine());
        }

        /// <summary>
        /// Waits until the dialogue has closed, so the object is not removed while the closing
        /// animation or the isTalking reset is still pending.
        /// </summary>
        public IEnumerator DestroySceletonCoroutine() 
        {
            while (!canBeDestroyed)
            {
                yield return null;
            }
            Destroy(this.gameObject); 
        }

        /// <summary>
        /// Joins the player: marks the NPC as teamed, sets the difficulty to 1.5, moves to (0, −6)
        /// and starts mining. A difficulty of 1.5 makes both countdowns 1.5 times longer and spawn
        /// delays shorter.
        /// </summary>
        public void TeamWithSceleton()
        {
            GetComponent<NPC>().isTeamed = true;
            Controller.DifficultyMultiplyer = 1.5f;
            gameObject.transform.position = new Vector3(0, -6, 0);
            StartCoroutine(GetComponent<NPC>().Mine());              
        }
        public void TeamWithWitch()
        {
            StartCoroutine(TeamWithWitchCoroutine());
        }
        public IEnumerator TeamWithWitchCoroutine()
        {
            // Fewer than 50 wood means the witch refuses. Her buttons are cleared,
            // the refusal phrases at index 2 are shown, and she leaves after the dialogue ends.
            // Otherwise the chosen answer's own follow-up phrases are shown.
            if (petr.inventory[(int)MineralResourceType.Wood] < 50)
            {
                for (int i = 0; i < currentDialogue.Question.Answers.Count; i++)
                {
                    Destroy(buttons[i]);
                }
                currentDialoguePhrasesAfterQuestion = JsonUtility.FromJson<SerializableList<string>>(currentDialogue.PhrasesAfterQuestionJson[2]).List;
                while (!canBeDestroyed) 
                {
                    yield return null;
                }
                Destroy(gameObject);
            }
            else
            {
                GetComponent<NPC>().isTeamed = true;
                gameObject.transform.position = new Vector3(0, -6, 0);
                StartCoroutine(GetComponent<NPC>().Mine());
                currentDialoguePhrasesAfterQuestion = JsonUtility.FromJson<SerializableList<string>>(currentDialogue.PhrasesAfterQuestionJson[AnswerNumber]).List;
            }
        }
        public void DestroyWitch()
        {
            StartCoroutine(DestroyWitchCoroutine());
        }
        public IEnumerator DestroyWitchCoroutine()
        {
            while (!canBeDestroyed) 
            {
                yield return null;
            }
            Destroy(this.gameObject);
        }

        public void AttemptToPlaguePetya() 
        {
            // Ends the game with the neutral ending about half the time; otherwise nothing
            // happens.
            if (Random.Range(0f, 1f) > 0.5f) 
            {
                gameOver.EndGame(GameOverType.Neutral);
            }
        }
    }
}
