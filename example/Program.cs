// The host's part: starts the game and runs a frame for each line of standard input.
//   Jump / Fire1 / Fire3 / Cancel / W / S / UpArrow / DownArrow   press for one frame
//   Horizontal=1 Vertical=-1                                      hold an axis until changed
//   wait N                                                        run N frames
//   set OBJECT COMPONENT FIELD VALUE                              change a field, as the inspector does
// Arguments: --intro starts with the intro, --edit runs as the editor does (Application.isPlaying false).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Start(args.Contains("--intro"), args.Contains("--edit"));
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = words.Length == 2 && words[0] == "wait" ? int.Parse(words[1]) : 1;
            if (words.Length == 5 && words[0] == "set")
            {
                Component c = GameObject.Find(words[1]).GetComponentsInChildren<Component>().First(x => x.GetType().Name == words[2]);
                var field = c.GetType().GetField(words[3]);
                field.SetValue(c, Convert.ChangeType(words[4], field.FieldType, CultureInfo.InvariantCulture));
            }
            else if (frames == 1)
                foreach (string word in words)
                    if (word.Contains('='))
                        Input.SetAxis(word.Split('=')[0], float.Parse(word.Split('=')[1], CultureInfo.InvariantCulture));
                    else
                        Input.Press(word);
            for (int i = 0; i < frames && !Application.hasQuit; i++)
                Engine.Frame();
            Console.WriteLine(Status());
        }
    }

    static string Status()
    {
        GameSystem gs = GameSystem.Instance;
        GameObject player = GameObject.Find("player");
        GroupUIController group = gs.groupUI;
        int containers = gs.lifeBar.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("c_"));
        string playing = string.Join(",", UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(a => a.isPlaying).Select(a => a.name));
        return $"[frame {Engine.frameCount}] player {(player ? player.transform.position.ToString() : "gone")} | hearts {gs.lifeBar.GetDisplayedHp()}/{containers}"
            + $" | bone {group.boneText.text} fresh {group.freshText.text} rotten {group.rottenText.text} princess {(group.princessAll.activeSelf ? group.princessText.text : "off")}"
            + $" | text \"{(gs.processQueueManager.mainTextBox.IsOpen() ? gs.processQueueManager.mainTextBox.fill.text : "")}\" | active {gs.gameActive} input {gs.characterInput} paused {gs.gamePaused}"
            + $" | fade {gs.FadePanel.canvasRenderer.GetAlpha():F2} | playing {playing}";
    }
}
