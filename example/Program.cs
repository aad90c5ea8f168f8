/*
 * Runs the game's scripts from typed commands. Main starts scene 0 and passes each console line to
 * Run, which captures all printed output while Execute splits the line into words and acts through
 * EngineHost: it steps frames, sets keys and axes, or uses reflection to call methods and read or
 * write members on scene objects. Time is counted in steps of 0.02 seconds, so waits and holds
 * become frame counts. Start resets the engine, rebuilds the assets and scene builders from the
 * Scenes part, loads the scene and steps one frame. Quit, raised by the engine's quitting event,
 * stops both the frame loop and further commands.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The example host: plays the engine's part for the game's scripts. It builds the scenes, runs
/// the frames and turns the player's typed commands into keys, mouse movement and button clicks.
/// </summary>
public static partial class FarmHost
{
    /// <summary>
    /// DeclaredOnly limits each lookup to one class, which is why Member walks up the BaseType
    /// chain itself.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>True once the game has quit; later commands are not run.</summary>
    public static bool Quit { get; private set; }

    public static void Main()
    {
        Start(0);
        // Reading stops at end of input, on a line that is just "quit", or once the game has quit.
        string line;
        while (!Quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") Run(line);
    }

    /// <summary>Starts play afresh on the given scene, as pressing Play on it does.</summary>
    public static void Start(int scene)
    {
        UnityEngine.EngineHost.Reset();
        Application.quitting += () => Quit = true;
        Quit = false;
        MakeAssetsAndPrefabs();
        RegisterScenes();
        SceneManager.LoadScene(scene);
        UnityEngine.EngineHost.Step();
    }

    /// <summary>Runs one command line and returns what it printed (Debug.Log lines and exceptions included).</summary>
    public static string Run(string line)
    {
        TextWriter console = Console.Out;
        // Output is buffered here and restored in the finally block, then echoed to the real
        // console and also returned, so a caller sees exactly what this one command printed.
        var output = new StringWriter(Invariant);
        Console.SetOut(output);
        // Empty entries are dropped, so extra spaces between words do not matter. Methods invoked
        // through reflection wrap their exceptions, so the first catch prints the inner
        // exception's type and message.
        try { Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
        catch (TargetInvocationException e) { Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
        catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        finally { Console.SetOut(console); }
        console.Write(output);
        return output.ToString();
    }

    static void Execute(string[] w)
    {
        // A blank line, or any command after the game has quit, does nothing.
        if (w.Length == 0 || Quit) return;
        switch (w[0])
        {
            case "load": Start(int.Parse(w[1])); break;
            // "wait 1" becomes 50 frames.
            case "wait": Frames(Seconds(w[1])); break;
            // "press E" holds the key for one frame; "hold W 0.5" holds it for 25 frames. The
            // extra frame after release lets scripts see the key go up before the next command.
            case "press":
            case "hold":
                Key(w[1], true);
                Frames(w[0] == "press" ? 1 : Seconds(w[2]));
                Key(w[1], false);
                Frames(1);
                break;
            case "axis":
                // Without a duration word the axis keeps its value until set again.
                UnityEngine.EngineHost.SetAxis(w[1], Number(w[2]));
                if (w.Length > 3)
                {
                    Frames(Seconds(w[3]));
                    UnityEngine.EngineHost.SetAxis(w[1], 0);
                }
                break;
            case "call":
                // Picks the first component that has a public method of that name, then the first
                // overload whose parameter count equals the number of words after the method name.
                Component owner = Named(w[1]).GetComponents<Component>().First(c => c.GetType().GetMethods().Any(m => m.Name == w[2]));
                MethodInfo method = owner.GetType().GetMethods().First(m => m.Name == w[2] && m.GetParameters().Length == w.Length - 3);
                // With no extra word the method is called without arguments. With one extra word,
                // that word is coerced to the parameter's type.
                method.Invoke(owner, method.GetParameters().Select(p => Coerce(w[3], p.ParameterType)).ToArray());
                break;
            case "set":
                // The member may be a field or property, public or private, declared on the
                // component's class or any base class.
                SetMember(Named(w[1]).GetComponents<Component>().First(c => Member(c.GetType(), w[2]) != null), w[2], w[3]);
                break;
            case "get":
                GameObject target = Named(w[1]);
                // The GameObject itself is searched after its components, so its own members can
                // be read when no component has one of that name.
                object holder = target.GetComponents<Component>().Cast<object>().Append(target).First(c => Member(c.GetType(), w[2]) != null);
                MemberInfo member = Member(holder.GetType(), w[2]);
                Console.WriteLine(Show(member is FieldInfo f ? f.GetValue(holder) : ((PropertyInfo)member).GetValue(holder)));
                break;
            case "screen":
                Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                // Only objects active in the hierarchy are listed. Newlines in texts are escaped
                // so that each entry stays on one line.
                foreach (GameObject go in UnityEngine.EngineHost.AllObjects().Where(go => go.activeInHierarchy))
                    foreach (Component c in go.GetComponents<Component>())
                        if (c is TMP_Text text && !string.IsNullOrEmpty(text.text)) Console.WriteLine(go.name + ": " + text.text.Replace("\n", "\\n"));
                        else if (c is Slider slider) Console.WriteLine(go.name + ": " + Show(slider.value));
                break;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    /// <summary>
    /// One frame is 0.02 seconds: "0.5" gives 25 frames and "2" gives 100.
    /// </summary>
    static int Seconds(string s) => (int)Math.Round(Number(s) / 0.02f);
    /// <summary>
    /// Invariant culture means "0.5" parses the same on any machine.
    /// </summary>
    static float Number(string s) => float.Parse(s, Invariant);

    static void Frames(int count)
    {
        // Stops early if the game quits partway through a wait.
        for (int i = 0; i < count && !Quit; i++) UnityEngine.EngineHost.Step();
    }

    /// <summary>
    /// Key names are KeyCode member names, matched case-sensitively, such as "E" or "Space".
    /// </summary>
    static void Key(string name, bool pressed) => UnityEngine.EngineHost.SetKey(Enum.Parse<KeyCode>(name), pressed);

    /// <summary>The object of that name: live ones first, inactive ones too.</summary>
    static GameObject Named(string name)
    {
        var named = UnityEngine.EngineHost.AllObjects().Where(go => go.name == name).ToList();
        // With duplicate names, the first active object in AllObjects order wins.
        return named.FirstOrDefault(go => go.activeInHierarchy) ?? named.FirstOrDefault() ?? throw new ArgumentException("no object " + name);
    }

    static MemberInfo Member(System.Type type, string name)
    {
        for (System.Type t = type; t != null; t = t.BaseType)
        {
            // At each level a field is tried before a property; null is returned only when no
            // class in the chain declares the name.
            MemberInfo m = (MemberInfo)t.GetField(name, All) ?? t.GetProperty(name, All);
            if (m != null) return m;
        }
        return null;
    }

    static void SetMember(object target, string name, object value)
    {
        MemberInfo m = Member(target.GetType(), name) ?? throw new ArgumentException("no member " + name);
        if (m is FieldInfo f) f.SetValue(target, Coerce(value, f.FieldType));
        else ((PropertyInfo)m).SetValue(target, Coerce(value, ((PropertyInfo)m).PropertyType));
    }

    /// <summary>
    /// Copies each public property of an anonymous object onto the member of the same name, so new
    /// { cost = 10f } sets the target's cost field.
    /// </summary>
    static void Set(object target, object fields)
    {
        foreach (PropertyInfo p in fields.GetType().GetProperties()) SetMember(target, p.Name, p.GetValue(fields));
    }

    /// <summary>Turns a value (or a typed word: number, true/false, an asset's or object's name) into the given type.</summary>
    static object Coerce(object value, System.Type type)
    {
        // Null and values already of the right type pass through unchanged.
        if (value == null || type.IsInstanceOfType(value)) return value;
        if (type == typeof(LayerMask)) return (LayerMask)Convert.ToInt32(value);
        if (value is string word)
        {
            // Item types are looked up by name in the assets dictionary; an unknown name throws
            // KeyNotFoundException.
            if (typeof(Item).IsAssignableFrom(type)) return assets[word];
            if (type == typeof(GameObject)) return Named(word);
            // Gives the first component of the requested type on the named object.
            if (typeof(Component).IsAssignableFrom(type)) return Named(word).GetComponents<Component>().First(type.IsInstanceOfType);
            if (type.IsEnum) return Enum.Parse(type, word);
        }
        // Collections are rebuilt element by element, so a Food[] given for a List<Food> member
        // becomes a new List<Food>. Arrays get the list copied into an array of the element type.
        if (value is IEnumerable items && !(value is string))
        {
            System.Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
            foreach (object item in items) list.Add(Coerce(item, element));
            if (!type.IsArray) return list;
            Array array = Array.CreateInstance(element, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
        // Anything else goes through Convert, for example the word "3" to int, "true" to bool, or
        // an int to float.
        return Convert.ChangeType(value, type, Invariant);
    }

    /// <summary>A value as the engine's inspector shows it.</summary>
    static string Show(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o => o == null ? "null" : o.name,
        Vector3 v => string.Format(Invariant, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z),
        Quaternion q => string.Format(Invariant, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", q.x, q.y, q.z, q.w),
        IDictionary d => d.Count + " [" + string.Join(", ", d.Keys.Cast<object>().Select(k => Show(k) + "=" + Show(d[k]))) + "]",
        ICollection c => c.Count + " [" + string.Join(", ", c.Cast<object>().Select(Show)) + "]",
        IFormattable f => f.ToString(null, Invariant),
        _ => value.ToString()
    };
}
