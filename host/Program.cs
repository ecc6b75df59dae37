/*
 * Drives the game from standard input as a text console. Main registers the code-built scenes,
 * loads the first one and advances one frame, then passes each line to Run, which prints one reply
 * per command. Commands reach scene objects by reflection: Find picks an active component by type
 * name, Value walks a dotted path through fields, properties and list indices, and Call invokes a
 * method with converted arguments. Commands that change state advance the player loop before
 * replying, so the next command sees the effect. An exception never ends the loop; it becomes one
 * "error:" line.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: what the Unity player does for the built game. It registers the scenes, loads the
/// first one and runs the player loop, one command of standard input at a time.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        // The first scene loads through the builder registered just above. The frame after it lets
        // the scene's scripts wake and start before the first command is read.
        SceneManager.LoadScene("Trademark");
        PlayerLoop.Frame();
        string line;
        // The loop ends at the end of input or once the game asks to quit, and Application.Close
        // runs after it in both cases.
        while ((line = Console.ReadLine()) != null && !Application.quitRequested)
        {
            line = line.Trim();
            // Blank lines and lines starting with # print nothing, so command scripts can carry
            // notes.
            if (line == string.Empty || line.StartsWith("#"))
            {
                continue;
            }
            try
            {
                Console.WriteLine(Run(line));
            }
            catch (Exception e)
            {
                // Methods run through reflection wrap their exceptions, so the inner message is
                // the one shown.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        Application.Close();
    }

    /// <summary>
    /// Runs one command and gives what it prints.
    /// </summary>
    public static string Run(string line)
    {
        // The line splits into at most three pieces: command, argument and the untouched rest. So
        // "type X.field two words" sets the text "two words".
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : string.Empty;
        string rest = words.Length > 2 ? words[2] : string.Empty;
        switch (words[0])
        {
            case "call":
                return Call(arg, rest);
            case "type":
                Member<InputField>(arg).text = rest;
                PlayerLoop.Frame();
                return "ok";
            case "toggle":
                // Any word but "on" switches the toggle off.
                Member<Toggle>(arg).isOn = rest == "on";
                PlayerLoop.Frame();
                return "ok";
            case "tap":
                return Tap(int.Parse(arg));
            case "drag":
                return Drag(float.Parse(arg, CultureInfo.InvariantCulture), rest);
            case "wait":
                PlayerLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return "ok";
            case "show":
                return Show(arg);
            case "texts":
                return string.Join("\n", UnityEngine.Object.FindObjectsOfType<Text>()
                    .Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.name + ": " + t.text));
            case "scene":
                return SceneManager.GetActiveScene().name;
        }
        return "unknown command: " + words[0];
    }

    /// <summary>
    /// The active component whose type has that name.
    /// </summary>
    public static Component Find(string type)
    {
        // Only the simple type name is matched. When several active components share it, whichever
        // Unity lists first is used.
        var found = UnityEngine.Object.FindObjectsOfType<Component>().FirstOrDefault(c => c.GetType().Name == type);
        if (found == null)
        {
            throw new InvalidOperationException("no active " + type);
        }
        return found;
    }

    static string Call(string target, string args)
    {
        string[] names = target.Split('.');
        var component = Find(names[0]);
        string[] values = args == string.Empty ? new string[0] : args.Split(' ');
        // With "call X.M 3", a method M(int a, int b = 0) qualifies because its extra parameter is
        // optional. Of all qualifying methods, of any visibility, the one with the fewest
        // parameters is taken, and First throws when none fits.
        var method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .Where(m => m.Name == names[1] && m.GetParameters().Length >= values.Length
                && m.GetParameters().Skip(values.Length).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length).First();
        var parameters = method.GetParameters();
        var input = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // Missing trailing arguments take their declared default values.
            input[i] = i < values.Length ? Convert(values[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        }
        var result = method.Invoke(component, input);
        // A returned IEnumerator runs as a coroutine of the component, which must then be a
        // MonoBehaviour. The reply is "ok" rather than the enumerator.
        if (result is IEnumerator routine)
        {
            ((MonoBehaviour)component).StartCoroutine(routine);
        }
        PlayerLoop.Frame();
        return result == null || result is IEnumerator ? "ok" : Format(result);
    }

    /// <summary>
    /// Enums parse by member name, and bools are true only for "on" or "true". Everything else goes
    /// through ChangeType with the invariant culture, so decimals are written with a dot.
    /// </summary>
    static object Convert(string value, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, value);
        }
        if (type == typeof(bool))
        {
            return value == "on" || value == "true";
        }
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    static T Member<T>(string path)
    {
        object value = Value(path);
        // When the path ends on a component of another type, the component T on the same
        // GameObject is returned instead.
        if (value is Component c && !(value is T))
        {
            value = c.GetComponent(typeof(T));
        }
        return (T)value;
    }

    static object Value(string path)
    {
        string[] names = path.Split('.');
        object value = Find(names[0]);
        foreach (string name in names.Skip(1))
        {
            var type = value.GetType();
            // A field is looked up before a property of the same name. A segment that is neither
            // is read as an index when the value is a list, so "X.items.0" gives the first
            // element.
            var field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (field != null)
            {
                value = field.GetValue(value);
                continue;
            }
            var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (property == null)
            {
                int index;
                if (value is IList list && int.TryParse(name, out index))
                {
                    value = list[index];
                    continue;
                }
                throw new MissingMemberException(type.Name, name);
            }
            value = property.GetValue(value);
        }
        return value;
    }

    static string Show(string path)
    {
        return path + " = " + Format(Value(path));
    }

    static string Format(object value)
    {
        if (value is UnityEngine.Object o)
        {
            // Unity's overloaded equality makes a destroyed object print "null"; live objects
            // print their name.
            return o == null ? "null" : o.name;
        }
        // Strings print whole rather than as characters. Other collections print as bracketed,
        // comma-separated lists, with each element formatted the same way.
        if (value is string || !(value is IEnumerable items))
        {
            return value == null ? "null" : value.ToString();
        }
        return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
    }

    /// <summary>
    /// A touch on board cell N: the pointer on the cell's screen point, then the board's touch
    /// handler.
    /// </summary>
    static string Tap(int cell)
    {
        var manager = GameManager.Instance;
        // The mouse position is set to the cell's screen point through the main camera, and
        // CheckUserInput reads the pointer from there.
        Input.mousePosition = Camera.main.WorldToScreenPoint(manager.CellsObj[cell].position);
        manager.CheckUserInput();
        PlayerLoop.Frame();
        return "ok";
    }

    /// <summary>
    /// The pointer moves dx along x during one frame; a named handler (Component.Method) is called
    /// in that frame, as an EventTrigger's Drag entry would call it.
    /// </summary>
    static string Drag(float dx, string handler)
    {
        // The axis value holds only while the one frame or handler call runs. It is reset to zero
        // afterwards, so later frames see no movement.
        Input.SetAxis("Mouse X", dx);
        if (handler == string.Empty)
        {
            PlayerLoop.Frame();
        }
        else
        {
            Call(handler, string.Empty);
        }
        Input.SetAxis("Mouse X", 0);
        return "ok";
    }
}
