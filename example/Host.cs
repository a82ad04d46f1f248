// The host's typed commands, as a player's devices and eyes would be: frames, key presses, clicks and what the
// screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Player;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Turns one line of typed text into a host action and writes any complaint or screen listing
    /// to the writer it is given.
    /// </summary>
    public static class Host
    {
        public static void Start()
        {
            GameWorld.Setup();
            Engine.Start("Boot");
        }

        /// <summary>
        /// The first word picks the case. A case whose guard fails, such as "frames abc" or "press
        /// Move 1", falls through to default and prints the whole command as unknown.
        /// </summary>
        public static void Run(string command, TextWriter output)
        {
            // Empty entries are dropped, so repeated spaces between words do not create blank
            // words.
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                // An empty or all-space line gives no words, so FirstOrDefault is null and nothing
                // is printed.
                case null:
                    return;
                case "frames" when words.Length == 2 && int.TryParse(words[1], out int count):
                    Engine.Frames(count);
                    return;
                case "press" when words.Length == 2 || words.Length == 4:
                    // With four words, the last two become a Vector2, so "press Move 1 -0.5" sends
                    // (1, -0.5). With two words, null is sent.
                    object value = words.Length == 4 ? new Vector2(Number(words[2]), Number(words[3])) : null;
                    if (!InputSystem.Perform(words[1], value)) output.WriteLine($"Unknown action: {words[1]}");
                    return;
                case "release" when words.Length == 2:
                    if (!InputSystem.Cancel(words[1])) output.WriteLine($"Unknown action: {words[1]}");
                    return;
                case "click" when words.Length == 2:
                    // Only enabled buttons are considered, and they are matched by game object
                    // name; if several share the name, the first one found is used.
                    var button = Object.FindObjectsByType<Button>().FirstOrDefault(b => b.enabled && b.gameObject.name == words[1]);
                    // Unity's bool conversion treats a missing or destroyed button as false.
                    if (button) button.onClick.Invoke();
                    else output.WriteLine($"Unknown button: {words[1]}");
                    return;
                case "screen":
                    Screen(output);
                    return;
                default:
                    output.WriteLine($"Unknown command: {command}");
                    return;
            }
        }

        /// <summary>
        /// Parsing uses the invariant culture, so "0.5" reads the same under any locale. Malformed
        /// text throws out of Run.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Prints texts, images, buttons, fighters and markers, in that order, one per line.
        /// </summary>
        private static void Screen(TextWriter output)
        {
            // Texts whose direct parent has a Button are skipped; buttons are listed by name
            // further down. A text with no parent is kept, because !null is true for Unity
            // objects.
            foreach (var text in Object.FindObjectsByType<TMP_Text>().Where(t => t.enabled && !(t.transform.parent?.GetComponent<Button>())))
                output.WriteLine($"text   {text.gameObject.name}: {text.text} {Where(text.transform.parent)}");
            // Every Image is listed, enabled or not, with its fill to two decimals and its colour.
            foreach (var bar in Object.FindObjectsByType<Image>())
                output.WriteLine($"bar    {bar.gameObject.name}: {bar.fillAmount:0.00} {bar.color} {Where(bar.transform.parent)}");
            foreach (var button in Object.FindObjectsByType<Button>())
                output.WriteLine($"button {button.gameObject.name}");
            foreach (var fighter in Object.FindObjectsByType<EntityProperties>())
                output.WriteLine($"fighter {fighter.gameObject.name} at {fighter.transform.position} facing {fighter.transform.rotation.eulerAngles.y:0}");
            foreach (var marker in Object.FindObjectsByType<PlayerDecisionMarker>())
                output.WriteLine($"marker at {marker.transform.position} facing {marker.transform.rotation.eulerAngles.y:0}");
        }

        /// <summary>
        /// Returns a screen position only for a panel directly under the object named "UICanvas"
        /// whose name starts with "EntityHealthBar". StartsWith also accepts instance names that
        /// add a suffix to that name; otherwise it returns an empty string.
        /// </summary>
        private static string Where(Transform panel) =>
            panel != null && panel.parent != null && panel.parent.name == "UICanvas" && panel.name.StartsWith("EntityHealthBar")
                ? $"(screen {panel.position.x:0},{panel.position.y:0})"
                : "";
    }
}
