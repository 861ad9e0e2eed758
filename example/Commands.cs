using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: runs the player loop at 60 frames a second of game time and takes typed
/// commands as a player's taps and keys reach the game.
/// </summary>
public static class Commands
{
    public const float FrameTime = 1f / 60f;

    public static void RunSeconds(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            EngineHost.RunFrame(FrameTime);
    }

    /// <summary>
    /// Runs one command line; false on quit.
    /// </summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;

        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                EngineHost.RunFrame(FrameTime);
                break;
            case "touches":
                EngineHost.SetTouches(int.Parse(words[1]));
                break;
            case "screen":
                Screen();
                break;
            case "call":
                object result = Call(words[1], words[2], words.Skip(3).ToArray());
                if (result != null)
                    Console.WriteLine(Format(result));
                break;
            case "get":
                Console.WriteLine(Format(Get(words[1], words[2])));
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// A UI button's call: a public method, static or on the scene's object of that type
    /// (TYPE@NAME: on the object of that name), the overload chosen by the count of arguments;
    /// optional parameters left out take their defaults.
    /// </summary>
    public static object Call(string target, string methodName, params string[] args)
    {
        Type type = FindType(target.Split('@')[0]);
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .First(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && args.Length <= m.GetParameters().Length);
        object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        try
        {
            return method.Invoke(method.IsStatic ? null : FindInstance(target), values);
        }
        catch (TargetInvocationException e)
        {
            UnityEngine.Debug.LogException(e.InnerException);
            return null;
        }
    }

    /// <summary>
    /// A field or property (a dotted path for nested ones), as Unity's inspector shows it.
    /// </summary>
    public static object Get(string target, string path)
    {
        Type type = FindType(target.Split('@')[0]);
        object value = null;
        foreach (string name in path.Split('.'))
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            MemberInfo member = type.GetMember(name, flags).First();
            if (value == null && !IsStatic(member))
                value = FindInstance(target);
            value = member is FieldInfo f ? f.GetValue(value) : ((PropertyInfo)member).GetValue(value);
            if (value == null)
                break;
            type = value.GetType();
        }
        return value;
    }

    static bool IsStatic(MemberInfo member)
    {
        return member is FieldInfo f ? f.IsStatic : ((PropertyInfo)member).GetMethod.IsStatic;
    }

    static Type FindType(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == name || t.FullName == name);
    }

    static UnityEngine.Object FindInstance(string target)
    {
        string[] parts = target.Split('@');
        return UnityEngine.Object.FindObjectsOfType(FindType(parts[0]), true).First(o => parts.Length == 1 || o.name == parts[1]);
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    public static string Format(object value)
    {
        if (value == null)
            return "null";
        if (value is string s)
            return s;
        if (value is UnityEngine.Object o)
            return o.name;
        if (value is IEnumerable list)
            return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
        if (value.GetType().IsClass && Attribute.IsDefined(value.GetType(), typeof(SerializableAttribute)))
            return "{" + string.Join(", ", value.GetType().GetFields().Select(f => f.Name + "=" + Format(f.GetValue(value)))) + "}";
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// What a player would see: the current board and the texts of active objects, leaving out
    /// those on boards that are hidden.
    /// </summary>
    static void Screen()
    {
        Console.WriteLine("board: " + BoardManager.Instance.currentBoard);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType(typeof(Text), false))
        {
            BoardAnim board = null;
            for (Transform t = text.transform; t != null && board == null; t = t.parent)
                board = t.GetComponent<BoardAnim>();
            if ((board == null || board.isShown) && text.text.Length > 0)
                Console.WriteLine("  " + text.name + ": " + text.text);
        }
    }
}
