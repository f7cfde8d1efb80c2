// The host's part of the tool scripts: the "Tools" level with the objects a scene would hold for them (FPS text, resolution, delayed destroy, the sound test button, the text benchmark, the odometer), and FileManager's calls on a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro.Examples;
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        private static GameObject toolsRoot;

        /// <summary>The Tools level: one object for each tool script, with the fields its scene would wire.</summary>
        private static void BuildTools()
        {
            toolsRoot = Ui.Root("Tools", t =>
            {
                Ui.Label("Title", t, "Tools");
                Ui.Add<FPSDisplay>("FPSDisplay", t);
                Ui.Add<SetResolution>("SetResolution", t);
                Ui.Add<DelayDestroy>("DelayDestroy", t);

                var test = Ui.Add<TestOnly>("TestOnly", t);
                test.testText = Ui.Label("TestText", test.transform);
                test.TestImage = Ui.Picture("TestImage", test.transform);
                test.StartRT = (RectTransform)Ui.Node("TestStart", test.transform).transform;
                test.TargetRT = (RectTransform)Ui.Node("TestTarget", test.transform).transform;
                test.TargetRT.localPosition = new Vector3(0, 300, 0);
                test.FIEffect = Ui.Add<FlyImageEffect>("TestFly", test.transform);
                test.FIEffect.FlyObjPreb = Ui.Picture("TestFlyImage", test.transform).gameObject;
                test.FIEffect.FlyObjPreb.SetActive(false);
                test.testSoundClip = Ui.Clip("TestSound", 10f);
                test.testEndClip = Ui.Clip("TestEndSound", 1f);
                Ui.Press("TestButton", t, test.OnClickButton);

                Ui.Add<Benchmark03>("Benchmark03", t).NumberOfNPC = 3;
                var meshes = Ui.Add<Benchmark03>("Benchmark03TextMesh", t);
                meshes.SpawnType = 1;
                meshes.NumberOfNPC = 3;
                meshes.TheFont = new Font { name = "Arial" };

                var odometer = Ui.Add<Odometer>("Odometer", t);
                odometer.NumberPrfb = Ui.Node("NumberPrefab", odometer.transform, false);
                var wheel = Ui.Add<NumberWheel>("NumberWheel", odometer.transform);
                Ui.Add<NumberTile>("NumberTile", wheel.transform);
            });
        }

        /// <summary>The texts on screen that are not UI Text: 3D text meshes and the labels the scripts' OnGUI drew.</summary>
        public static IEnumerable<string> WorldTexts()
        {
            return UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => t.name + ": " + t.text)
                .Concat(GUI.Labels.Select(label => "GUI: " + label));
        }

        /// <summary>The Tools level's objects and the ones made since it was built (the benchmark's), each with its components.</summary>
        public static void PrintToolObjects()
        {
            if (toolsRoot == null) { Console.WriteLine("the Tools level is not loaded"); return; }
            Console.WriteLine("screen " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + ", target frame rate " + Application.targetFrameRate);
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (root.parent == null && root.gameObject.GetInstanceID() >= toolsRoot.GetInstanceID()) PrintTree(root, "| ");
            }
        }

        private static void PrintTree(Transform t, string indent)
        {
            string[] components = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToArray();
            Console.WriteLine(indent + t.name + " [" + string.Join(", ", components) + "]");
            foreach (Transform child in t) PrintTree(child, indent + "  ");
        }

        /// <summary>The sounds playing now: each source's clip, and whether it loops.</summary>
        public static void PrintSounds()
        {
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
            {
                Console.WriteLine("| " + source.name + ": " + source.clip.name + (source.loop ? " (loop)" : ""));
            }
        }

        /// <summary>
        /// FileManager's calls as the game makes them: a tab-separated table written to and read from
        /// the data folder, its header parsed, the given folder copied into the data folder (under its own name), the
        /// table deleted; prints what each returns.
        /// </summary>
        public static void Files(string folder)
        {
            const string table = "FileManagerExample.txt";
            using (StreamWriter writer = FileManager.OpenWriteFile(table))
            {
                writer.WriteLine("Id\tName\tPay\tColor");
                writer.WriteLine("7\tseven\t100\tred");
            }
            Console.WriteLine("| OpenWriteFile: " + Application.persistentDataPath + "/" + table);
            using (StreamReader reader = FileManager.OpenReadFile(table))
            {
                var columns = new Dictionary<string, int> { { "id", -1 }, { "name", -1 }, { "pay", -1 } };
                FileManager.IdentifyProperty(reader.ReadLine(), columns);
                Console.WriteLine("| IdentifyProperty: " + string.Join(", ", columns.Select(c => c.Key + "=" + c.Value)));
                string[] row = reader.ReadLine().Split('\t');
                Console.WriteLine("| OpenReadFile: name=" + row[columns["name"]] + ", pay=" + row[columns["pay"]]);
            }
            using (StreamReader reader = FileManager.OpenReadFileInEditor(table))
            {
                Console.WriteLine("| OpenReadFileInEditor: " + (reader == null ? "null" : reader.ReadLine()));
            }
            // CopyFolder wants the source without a closing separator.
            string source = folder.TrimEnd('/', '\\');
            string copy = Application.persistentDataPath + "/" + Path.GetFileName(source);
            FileManager.CopyFolder(source, copy);
            if (Directory.Exists(copy))
            {
                foreach (string file in Directory.GetFiles(copy, "*", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    Console.WriteLine("| CopyFolder: " + file);
                }
            }
            Console.WriteLine("| DeleteFile: " + FileManager.DeleteFile(table));
            Console.WriteLine("| DeleteFile again: " + FileManager.DeleteFile(table));
            Console.WriteLine("| OpenReadFile after delete: " + (FileManager.OpenReadFile(table) == null ? "null" : "a reader"));
        }
    }
}
