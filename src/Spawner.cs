/*
 * Runs the level's script as one coroutine: a dialogue, a resource drop, a break countdown, then a
 * timed wave of enemy spawns, repeated for five waves before the good ending. Gaming sets the
 * order and uses waveOn as a handshake: BreakTimer sets it true when the break runs out, WaveTimer
 * sets it false when the wave runs out, and WaveSpawner spawns only while it is true. The dialogue
 * component sets and clears isTalking, and Gaming waits on it before each break.
 * DifficultyMultiplyer lengthens both countdowns and divides the spawn delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace ZENTETRA
{
    public class Spawner : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> enemyList;
        [SerializeField]
        private Transform enemyContainer;

        [SerializeField]
        private TMP_Text waveText;
        [SerializeField]
        private TMP_Text timeRemainedText;
        public bool waveOn = false; //True, если идет волна, False, если идет отдых.

        private MineralResourcesSpawner[] mineralResourcesSpawners; //Спавнеры ресурсов

        /// <summary>
        /// Set while a dialogue is on screen; Gaming polls it so that it resumes only after the
        /// dialogue closes.
        /// </summary>
        public bool isTalking;
        [SerializeField]
        private Talkative Petr;

        public float DifficultyMultiplyer; // Помогает реализовывать прогрессивные ивенты, влияя на спавн врагов и время волн
        [SerializeField]
        private GameObject kindSkeleton;
        [SerializeField]
        private GameObject kindWitch;

        private GameOver gameOver;

        private void Start()
        {
            // Collected once here, so resource spawners created later take no part in the drops.
            mineralResourcesSpawners = (MineralResourcesSpawner[])FindObjectsOfType(typeof(MineralResourcesSpawner));
            gameOver = (GameOver)FindObjectOfType(typeof(GameOver));

            StartCoroutine(Gaming());
        }

        public IEnumerator WaveTimer(int time) //Таймер волны
        {
            // Ticks once per second, so a countdown of time × DifficultyMultiplyer seconds shows
            // values from the full length down to 0:01; with time 30 and a multiplier of 1.5 it
            // runs for 45 seconds.
            for (int t = 0; t < time * DifficultyMultiplyer; t++)
            {
                string minutes = Mathf.Floor((time * DifficultyMultiplyer - t) / 60).ToString();
                // Adding 100 and then dropping the first character pads the seconds to two digits:
                // with 65 seconds left, 5 becomes "105", then "05", and the text reads 1:05, while
                // 60 reads 1:00.
                string seconds = ((((time * DifficultyMultiplyer - t) % 60) + 100).ToString());
                timeRemainedText.text = minutes + ':' + seconds.Substring(1, seconds.Length - 1);
                yield return new WaitForSeconds(1);
            }
            // Ending the wave stops WaveSpawner at its next check and releases Gaming's wait for
            // !waveOn.
            waveOn = false;
        }

        public IEnumerator BreakTimer(int time) //Таймер перерыва
        {
            // Same countdown and formatting as WaveTimer, but it ends by setting waveOn to true,
            // which is what starts the next wave in Gaming.
            for (int t = 0; t < time * DifficultyMultiplyer; t++)
            {
                string minutes = Mathf.Floor((time * DifficultyMultiplyer - t) / 60).ToString();
                string seconds = ((((time * DifficultyMultiplyer - t) % 60) + 100).ToString());
                timeRemainedText.text = minutes + ':' + seconds.Substring(1, seconds.Length - 1);
                yield return new WaitForSeconds(1);
            }
            waveOn = true;
        }

        public IEnumerator WaveSpawner(int delay, float variation, int waveNumber) //waveNumber - чем выше число, тем более разнообразный спавн 
        {
            while (waveOn)
            {
                // The wait is delay plus a random amount within ±variation, divided by the
                // multiplier: delay 5, variation 1 and multiplier 1.5 give 4 to 6 seconds, which
                // becomes 2.67 to 4 seconds.
                yield return new WaitForSeconds((delay + Random.Range(-variation, variation)) * (1 / DifficultyMultiplyer)); // Учитывается влияние сложности
                if (!waveOn) break;																						     // Спавн происходит только во время волны.
                // Random.Range with int arguments excludes the upper bound, so wave 1 always picks
                // index 0 and wave n picks from the first n entries. The x position is an integer
                // from -7 to 8.
                GameObject enemy = Instantiate(enemyList[Random.Range(0, waveNumber)], new Vector3(Random.Range(8, -8), 6, 0), Quaternion.identity, enemyContainer);
                // The factor is 1.0 in wave 1 and grows by 0.1 per wave, reaching 1.4 in wave 5.
                enemy.GetComponent<Enemy>().speed *= (waveNumber * 0.1f) + 0.9f;  // С каждой волной враг мелкие враги двигаются быстрее
                // Gives each enemy a reference back to this spawner's object.
                enemy.GetComponent<Enemy>().controller = gameObject;
            }
        }

        /// <summary>
        /// Runs the five rounds strictly in sequence. Each round waits for the dialogue to close,
        /// drops resources, starts a break, waits for waveOn, starts the wave timer and its spawner
        /// together, and then waits for the wave to end.
        /// </summary>
        public IEnumerator Gaming()
        {
            waveText.text = string.Empty;
            timeRemainedText.text = string.Empty;

            Petr.StartDialogue(0);
            // The short pause gives the dialogue coroutine time to set isTalking, so the next wait
            // does not pass before the dialogue has begun.
            yield return new WaitForSeconds(0.1f);
            yield return new WaitUntil(() => !isTalking);

            // Each resource spawner is asked for a larger amount every round: 10, 12, 15, 17, then
            // 20.
            foreach (MineralResourcesSpawner spawner in mineralResourcesSpawners)
            {
                spawner.Spawn(10);
            }

            waveText.text = "Первая волна начнётся через";
            // The first break is 60 seconds, and later breaks shrink to 30, 25, 20 and 15, all
            // scaled by DifficultyMultiplyer.
            StartCoroutine(BreakTimer(60));
            yield return new WaitUntil(() => waveOn); //waveOn определяет, идет ли волна. True - волна. False - перерыв. 
            waveText.text = "Первая волна";
            StartCoroutine(WaveTimer(30));
            // Later rounds raise waveNumber by one, so more enemy types can appear, and lower the
            // base spawn delay from 5 to 3 seconds.
            StartCoroutine(WaveSpawner(5, 1, 1));
            yield return new WaitUntil(() => !waveOn);
            waveText.text = string.Empty;
            timeRemainedText.text = string.Empty;

            ///////////////////////////////////////////////////////////////
            Petr.StartDialogue(1);
            yield return new WaitForSeconds(0.1f);
            yield return new WaitUntil(() => !isTalking);

            foreach (MineralResourcesSpawner spawner in mineralResourcesSpawners)
            {
                spawner.Spawn(12);
            }

            waveText.text = "Вторая волна начнётся через";
            StartCoroutine(BreakTimer(30));
            yield return new WaitUntil(() => waveOn);
            waveText.text = "Вторая волна";
            StartCoroutine(WaveTimer(30));
            StartCoroutine(WaveSpawner(4, 2, 2));
            yield return new WaitUntil(() => !waveOn);
            waveText.text = string.Empty;
            timeRemainedText.text = string.Empty;
            ///////////////////////////////////////////////////////////////
            Instantiate(kindSkeleton, new Vector3(Random.Range(8, -8), 6, 0), Quaternion.identity, enemyContainer);
            // A kind skeleton enters after the second wave. The fixed 7.5 second pause comes
            // before the isTalking check, so any dialogue begun within that time holds Gaming
            // until it closes.
            yield return new WaitForSeconds(7.5f);

            yield return new WaitUntil(() => !isTalking);
            waveText.text = string.Empty;
            timeRemainedText.text = string.Empty;
            Petr.StartDialogue(2);
            yield return new WaitForSeconds(0.1f);
            yield return new WaitUntil(() => !isTalking);

            foreach (MineralResourcesSpawner spawner in mineralResourcesSpawners)
            {
                spawner.Spawn(15);
            }

            waveText.text = "Третья волна начнётся через";
            StartCoroutine(BreakTimer(25));
            yield return new WaitUntil(() => waveOn);
            waveText.text = "Третья волна";
            StartCoroutine(WaveTimer(40));
            StartCoroutine(WaveSpawner(4, 1, 3));
            yield return new WaitUntil(() => !waveOn);
            ///////////////////////////////////////////////////////////////
            Instantiate(kindWitch, new Vector3(Random.Range(8, -8), 6, 0), Quaternion.identity, enemyContainer);
            // The kind witch appears the same way after the third wave.
            yield return new WaitForSeconds(7.5f);

            yield return new WaitUntil(() => !isTalking);
            waveText.text = string.Empty;
            timeRemainedText.text = string.Empty;
            // Dialogue 2 was already shown before the third wave; the last three rounds all reuse
            // it.
            Petr.StartDialogue(2);
            yield return new WaitForSeconds(0.1f);
            yield return new WaitUntil(() => !isTalking);

            foreach (MineralResourcesSpawner spawner in mineralResourcesSpawners)
            {
                spawner.Spawn(17);
            }

            waveText.text = "Четвёртая волна начнётся через";
            StartCoroutine(BreakTimer(20));
            yield return new WaitUntil(() => waveOn);
            waveText.text = "Четвёртая волна";
            StartCoroutine(WaveTimer(50));
            StartCoroutine(WaveSpawner(3, 1, 4));
            yield return new WaitUntil(() => !waveOn);
            ///////////////////////////////////////////////////////////////
            waveText.text = string.Empty;
            timeRemainedText.text = string.Empty;
            Petr.StartDialogue(2);
            yield return new WaitForSeconds(0.1f);
            yield return new WaitUntil(() => !isTalking);

            foreach (MineralResourcesSpawner spawner in mineralResourcesSpawners)
            {
                spawner.Spawn(20);
            }

            waveText.text = "Пятая волна начнётся через";
            StartCoroutine(BreakTimer(15));
            yield return new WaitUntil(() => waveOn);
            waveText.text = "Пятая волна";
            StartCoroutine(WaveTimer(60));
            StartCoroutine(WaveSpawner(3, 2, 5));
            yield return new WaitUntil(() => !waveOn);

            // Reached only after the fifth wave's timer has run out.
            gameOver.EndGame(GameOverType.Good);
        }
    }
}
