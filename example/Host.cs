/*
 * Turns typed text lines into input for the stubbed engine and reports what the screen shows.
 * Start registers the scene builders and resets the engine, which loads the menu scene. Each
 * Command first runs pending Start calls, then splits the line into words and acts on the first
 * one: "wait" advances frames, "click" fires a button's listeners, "axis", "mouse", "press" and
 * "release" set input state, and "show" lists visible components. All of it works through the
 * static Engine and Input state shared with the scripts.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZENTETRA.Example
{
    /// <summary>
    /// The host's part: starts the engine on scene 0 and carries out typed commands.
    /// </summary>
    public static class Host
    {
        public static void Start()
        {
            // Register must come first, because Reset loads scene 0 by looking it up in
            // Engine.Scenes.
            Scenes.Register();
            Engine.Reset();
        }

        public static void Command(string line, TextWriter output)
        {
            // Components created since the last frame get their Start before any input.
            Engine.RunStarts();
            // A blank line gives an empty array, so FirstOrDefault yields null and the null case
            // does nothing.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.FirstOrDefault())
                {
                    case null:
                        break;
                    case "wait":
                        // "wait 1" runs 1 / 0.02 = 50 frames, since Run rounds seconds over the
                        // fixed frame step.
                        Engine.Run(Number(words[1]));
                        break;
                    case "click":
                        // The remaining words are joined again, so a label that contains spaces
                        // can be matched.
                        Click(string.Join(' ', words.Skip(1)), output);
                        break;
                    case "axis":
                        Input.SetAxis(words[1], Number(words[2]));
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                        break;
                    case "press":
                    case "release":
                        // "press" sets the button down and "release" sets it up.
                        Input.SetMouseButton(words[0] == "press");
                        break;
                    case "show":
                        Show(output);
                        break;
                    default:
                        output.WriteLine("error: unknown command: " + line);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // A missing argument, such as "wait" alone, raises IndexOutOfRangeException, and a
                // word that is not a number raises FormatException; both become an error line,
                // while any other exception still propagates.
                output.WriteLine("error: " + line + ": " + e.Message);
            }
        }

        private static float Number(string word)
        {
            // The invariant culture makes "0.5" parse the same under any system locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Clicks the first active, interactable button whose name or label is the text.
        /// </summary>
        private static void Click(string text, TextWriter output)
        {
            // Hierarchy lists roots in creation order and each root before its children, so when
            // names or labels repeat, the earliest match wins.
            Button button = Engine.Hierarchy().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Button>())
                .FirstOrDefault(b => b != null && b.enabled && b.interactable && (b.gameObject.name == text || Label(b) == text));
            if (button == null)
            {
                output.WriteLine("error: no button " + text);
                return;
            }
            button.onClick.Invoke();
        }

        private static string Label(Button button)
        {
            // The label is the TMP_Text on the first child. A button without children, or whose
            // first child has no text, gives null, so it can only be matched by its object name.
            return button.transform.childCount > 0 ? button.transform.GetChild(0).gameObject.GetComponent<TMP_Text>()?.text : null;
        }

        /// <summary>
        /// Prints what the screen shows: texts, sliders, images, and sprites with their positions.
        /// </summary>
        private static void Show(TextWriter output)
        {
            foreach (GameObject o in Engine.Hierarchy().Where(o => o.activeInHierarchy))
            {
                TMP_Text text = o.GetComponent<TMP_Text>();
                // Objects whose text is empty print nothing, which keeps blank labels and hidden
                // placeholders out of the listing.
                if (text != null && text.text.Length > 0)
                {
                    output.WriteLine($"text {o.name}: {text.text}");
                }
                Slider slider = o.GetComponent<Slider>();
                if (slider != null)
                {
                    // Two decimals in invariant format, so a value of 0.5 prints as "0.50".
                    output.WriteLine($"slider {o.name}: {slider.value.ToString("0.00", CultureInfo.InvariantCulture)}");
                }
                Image image = o.GetComponent<Image>();
                if (image != null)
                {
                    // A sprite name, when present, is followed by a space and then the colour.
                    output.WriteLine($"image {o.name}: {(image.sprite == null ? string.Empty : image.sprite.name + " ")}{image.color}");
                }
                SpriteRenderer sprite = o.GetComponent<SpriteRenderer>();
                if (sprite != null)
                {
                    output.WriteLine($"sprite {o.name} at {o.transform.position}{(sprite.flipX ? " flipped" : string.Empty)}");
                }
            }
        }
    }
}
