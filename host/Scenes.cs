// The game's scenes, built in code as Unity's scene files would hold them: GameObjects with the
// game's components, joined as the inspector joined them. Scene 0 instantiates the persistent boot
// object from its prefab asset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    public const string Boot = "Boot";

    public static void Register()
    {
        Engine.RegisterScene(Boot, () => { Object.Instantiate(Resources.Load<GameObject>("Boot")); New("FakeLoader", typeof(FakeLoader)); });
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("Intro", Intro);
        Engine.RegisterScene("Map", Map);
        Engine.RegisterScene("Bus", Bus);
        Engine.RegisterScene("Runner", Runner);
        Engine.RegisterScene("Runner-Ladder", RunnerLadder);
        Engine.RegisterScene("Runner-TestEasy", RunnerTest(0, 1));
        Engine.RegisterScene("Runner-Test-Medium", RunnerTest(1, 1));
        Engine.RegisterScene("TestLauncher", TestLauncher);
        Engine.RegisterScene("VideoVisualizer", VideoVisualizer);
        Engine.RegisterScene("UnbiasedTimeTest", UnbiasedTimeTest);
    }

    /// <summary>Scenes that need a level and a character chosen before them (on the Map, in the endless panel).</summary>
    public static readonly string[] ChosenFirst = { "Runner", "Runner-Ladder" };

    /// <summary>
    /// Loads scene 0; with a scene name, only the boot object is made, finishes its first frame
    /// (Awake, Start: the save loaded), and that scene loads instead.
    /// </summary>
    public static void Start(string scene)
    {
        if (scene == null) { Engine.LoadSceneNow(Boot); return; }
        Engine.Build(() => Object.Instantiate(Resources.Load<GameObject>("Boot")));
        Engine.Frame();
        Engine.LoadSceneNow(scene);
    }

    // --- building blocks ---
    static readonly List<GameObject> made = new List<GameObject>();

    /// <summary>A new GameObject with those components, under a parent.</summary>
    static GameObject New(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        made.Add(go);
        return go;
    }
    static GameObject New(string name, params Type[] components) { return New(name, null, components); }
    static T Add<T>(string name, Transform parent = null) where T : Component { return New(name, parent, typeof(T)).GetComponent<T>(); }

    /// <summary>
    /// Joins the scene as the inspector did: each empty field of one of the game's component types
    /// gets the scene's object of that type, then every other empty engine field a blank placeholder.
    /// </summary>
    static void Join()
    {
        List<Component> all = made.Where(g => g).SelectMany(g => g.GetComponents<Component>()).ToList();
        foreach (Component c in all.Where(c => c.GetType().Assembly != typeof(Object).Assembly))
        {
            for (Type k = c.GetType(); k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(HideInInspector), false)) continue;
                    if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.Assembly == typeof(Object).Assembly) continue;
                    if (f.GetValue(c) as Object) continue;
                    Component found = all.FirstOrDefault(o => f.FieldType.IsInstanceOfType(o));
                    if (found) f.SetValue(c, found);
                }
        }
        foreach (Component c in all) Engine.FillPlaceholders(c);
        made.Clear();
    }
}

