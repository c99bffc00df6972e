using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;
using ZENTETRA.Example;

// The engine stand-in is one world per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENTETRA.Tests
{
    /// <summary>
    /// Drives the start as a player would, through its typed commands.
    /// </summary>
    internal static class Play
    {
        public static string Do(params string[] commands)
        {
            var output = new StringWriter();
            foreach (string command in commands)
            {
                Host.Command(command, output);
            }
            return output.ToString();
        }

        /// <summary>
        /// The game scene, opened from the menu, with Petr's introduction begun.
        /// </summary>
        public static void Game()
        {
            Host.Start();
            Do("click Play", "wait 0.1");
        }

        public static T Find<T>() => Object.FindObjectOfType<T>();

        public static GameObject Named(string name) => Engine.Hierarchy().Where(o => o.name == name).OrderByDescending(o => o.activeInHierarchy).First();

        public static string Text(string name) => Named(name).GetComponent<TMP_Text>().text;

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Clicks through the open dialogue, choosing whichever of the answers it offers.
        /// </summary>
        public static void Talk(params string[] answers)
        {
            Spawner spawner = Find<Spawner>();
            Do("wait 0.6");
            for (int i = 0; i < 100 && spawner.isTalking; i++)
            {
                Do("wait 0.5");
                if (Engine.Hierarchy().Any(o => o.name == "AnswerButton(Clone)" && o.activeInHierarchy))
                {
                    Do("wait 2");
                    Do(answers.Select(answer => "click " + answer).ToArray());
                }
                else
                {
                    Do("click NextButton");
                }
            }
            Assert.False(spawner.isTalking);
        }
    }
}
