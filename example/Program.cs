using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElreTix
{
    /// <summary>
    /// Opens the tour scene, then runs the commands typed on standard input, one a line, printing
    /// the state after each. The end of input ends it.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: example TOUR-FILE [FIRST-ENTITY] [MEDIA-LOAD-ROOT]\n"
            + "commands: wait S | look DX DY | key space | enter N | leave N | click N | show";

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            ExampleScene.RegisterPrefabs();
            var scene = ExampleScene.Open(args[0], args.Length > 1 ? args[1] : "", args.Length > 2 ? args[2] : "");
            Console.Write(scene.Describe());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;

                try
                {
                    Run(scene, words);
                    Console.Write(scene.Describe());
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
                {
                    Console.WriteLine("cannot run \"" + line + "\"\n" + Usage);
                }
            }
            return 0;
        }

        private static void Run(ExampleScene scene, string[] words)
        {
            switch (words[0])
            {
                case "wait":
                    Host.Run(Number(words[1]));
                    break;
                case "look":
                    Host.MoveMouse(Number(words[1]), Number(words[2]));
                    Host.Step();
                    break;
                case "key" when words[1] == "space":
                    Host.PressKey(KeyCode.Space);
                    Host.Step();
                    break;
                case "enter":
                    scene.Pointer(int.Parse(words[1])).OnPointerEnter(new PointerEventData());
                    break;
                case "leave":
                    scene.Pointer(int.Parse(words[1])).OnPointerExit(new PointerEventData());
                    break;
                case "click":
                    scene.Pointer(int.Parse(words[1])).OnPointerClick(new PointerEventData());
                    break;
                case "show":
                    break;
                default:
                    throw new FormatException();
            }
        }

        private static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
