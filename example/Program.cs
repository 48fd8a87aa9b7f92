/*
 * Sets the invariant culture so numbers parse and print with a dot, then reads standard input
 * until it ends or a line trims to quit. Each nonblank line is split on spaces and matched by Play
 * against list patterns that call GameScene; the screen is printed after every line, known or not,
 * and Quit finally runs each OnApplicationQuit.
 */
using System;
using System.Globalization;
using NORRELIX.Utilities.MessageBus;
using UnityEngine;

// The start: builds the scene, then plays the player's actions from standard input, one a line.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// Registered before the scene is built, so every SpinnerUpgradeChanged dispatch, whatever its
// sender, prints a line.
MessageBus.AddListener(MessageType.SpinnerUpgradeChanged, message => Debug.Log("Message: " + message.type));
var scene = new GameScene();
Console.WriteLine(scene.Show());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (!Play(scene, words)) Console.WriteLine("Unknown action: " + line);
    Console.WriteLine(scene.Show());
}
scene.Quit();

static bool Play(GameScene scene, string[] words)
{
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    try
    {
        switch (words)
        {
            case ["swipe", var x1, var y1, var x2, var y2, var seconds]: scene.Swipe(Number(x1), Number(y1), Number(x2), Number(y2), Number(seconds)); break;
            case ["tap", var x, var y]: scene.Swipe(Number(x), Number(y), Number(x), Number(y), 0); break;
            case ["wait", var seconds]: scene.Wait(Number(seconds)); break;
            case ["customize", "open" or "close"]: scene.Customize(words[1] == "open"); break;
            case ["select", var n]: scene.Select(int.Parse(n) - 1); break;
            // Case is ignored, and IsDefined drops numbers that TryParse accepts, so upgrade 7 is
            // unknown while upgrade idlegain works.
            case ["upgrade", var name] when Enum.TryParse(name, true, out SpinnerUpgradeType type) && Enum.IsDefined(type):
                Console.WriteLine(scene.Upgrade(type));
                break;
            case ["video"]: scene.Video(); break;
            case ["prize"]: scene.Prize(); break;
            case ["collect"]: scene.Collect(); break;
            default: return false;
        }
        return true;
    }
    catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
    {
        return false;
    }
}
