// The start: does Unity's part on the phone - loads the intro scene, runs frames and reads what a finger does,
// one typed command a line (see README.md).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public static class Program
{
    public static void Main()
    {
        // Builders must be registered before LoadScene so that scene 0 can be built; one frame
        // then runs so the intro objects start before any command is read.
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Host.RunFrame();
        string _line;
        // Reading stops when input ends or when the game itself has asked to quit.
        while (!Host.quitRequested && (_line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + _line);
            string _answer = Execute(_line);
            if (!string.IsNullOrEmpty(_answer))
            {
                Console.WriteLine(_answer);
            }
        }
        // When input runs out first, the game is told to quit just as the quit command would do.
        if (!Host.quitRequested)
        {
            Application.Quit();
        }
    }

    public static string Execute(string pLine)
    {
        string[] _words = pLine.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # return null, so nothing is printed for them.
        if (_words.Length == 0 || _words[0].StartsWith("#"))
        {
            return null;
        }
        try
        {
            string _answer = Run(_words);
            // show only reads and wait advances time itself, so neither gets the extra frame.
            // Every other command that succeeds is followed by one frame, while a command that
            // throws gets none.
            if (_words[0] != "show" && _words[0] != "wait")
            {
                Host.RunFrame();
            }
            return _answer;
        }
        catch (Exception _exception)
        {
            // Methods called through reflection wrap the game's exception in
            // TargetInvocationException, so it is unwrapped to report the game's own message. The
            // error comes back as text and the read loop keeps going.
            Exception _inner = _exception is TargetInvocationException && _exception.InnerException != null ? _exception.InnerException : _exception;
            return "error: " + _inner.Message;
        }
    }

    static string Run(string[] pWords)
    {
        // The argument is null when a command is typed alone; commands that need it then throw,
        // and Execute turns that into an error line.
        string _argument = pWords.Length > 1 ? pWords[1] : null;
        switch (pWords[0])
        {
            case "call":
                return Call(_argument, pWords.Skip(2).ToArray());
            case "click":
                return Click(Resolve(_argument));
            case "show":
                return _argument + " = " + Show(Resolve(_argument));
            case "wait":
                // Parsed with the invariant culture, so "wait 2.5" always uses a dot as the
                // decimal point.
                Host.Run(float.Parse(_argument, CultureInfo.InvariantCulture));
                return null;
            case "key":
                // The name must match a KeyCode member exactly, e.g. "Escape".
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), _argument));
                return null;
            case "drag":
                return Drag(float.Parse(_argument, CultureInfo.InvariantCulture));
            case "pause":
                // Pausing drops focus before pausing; resume sends the same two calls in reverse
                // order.
                Host.SendApplicationFocus(false);
                Host.SendApplicationPause(true);
                return null;
            case "resume":
                Host.SendApplicationPause(false);
                Host.SendApplicationFocus(true);
                return null;
            case "quit":
                Application.Quit();
                return null;
        }
        throw new ArgumentException("unknown command '" + pWords[0] + "'");
    }

    static string Call(string pTarget, string[] pArguments)
    {
        // The split is at the last dot: "FloorManager.groundFloor.Open" resolves
        // "FloorManager.groundFloor" and calls Open on it.
        int _dot = pTarget.LastIndexOf('.');
        object _target = Resolve(pTarget.Substring(0, _dot));
        string _name = pTarget.Substring(_dot + 1);
        // Takes the first public method with that name whose parameters beyond the typed ones are
        // all optional: "call X.Set 5" matches Set(int a, int b = 1), and b gets 1.
        MethodInfo _method = _target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == _name && m.GetParameters().Length >= pArguments.Length && m.GetParameters().Skip(pArguments.Length).All(p => p.IsOptional));
        if (_method == null)
        {
            throw new ArgumentException("no method " + pTarget);
        }
        ParameterInfo[] _parameters = _method.GetParameters();
        object[] _values = new object[_parameters.Length];
        for (int i = 0; i < _values.Length; i++)
        {
            // Each word is converted to the parameter's type with the invariant culture ("5"
            // becomes 5, "true" becomes true); parameters with no word get their declared
            // defaults.
            _values[i] = i < pArguments.Length ? Convert.ChangeType(pArguments[i], _parameters[i].ParameterType, CultureInfo.InvariantCulture) : _parameters[i].DefaultValue;
        }
        object _result = _method.Invoke(_target, _values);
        // void methods answer null, so nothing is printed; other results go through Show.
        return _method.ReturnType == typeof(void) ? null : Show(_result);
    }

    static string Click(object pTarget)
    {
        // The target can be a GameObject or any component; the Button is looked up on that same
        // object.
        Button _button = pTarget is GameObject _gameObject ? _gameObject.GetComponent<Button>() : ((Component)pTarget).GetComponent<Button>();
        // Hidden or non-interactable buttons are refused, since a finger could not press them
        // either.
        if (_button == null || !_button.gameObject.activeInHierarchy || !_button.interactable)
        {
            throw new ArgumentException("nothing to press there");
        }
        // Listeners run directly, without going through the event system.
        _button.onClick.Invoke();
        return null;
    }

    static string Drag(float pDeltaY)
    {
        // The first live script that handles dragging is used; it must also handle the begin and
        // end of a drag, or the casts below throw.
        MonoBehaviour _target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b is IDragHandler);
        if (_target == null)
        {
            throw new ArgumentException("nothing to drag");
        }
        PointerEventData _event = new PointerEventData(null);
        _event.position = new Vector2(Screen.width / 2f, Screen.height / 2f);
        ((IBeginDragHandler)_target).OnBeginDrag(_event);
        // The drag is split into ten moves with a frame after each: "drag 50" moves up 5 units ten
        // times, starting from the screen centre.
        for (int i = 0; i < 10; i++)
        {
            _event.position += new Vector2(0, pDeltaY / 10f);
            ((IDragHandler)_target).OnDrag(_event);
            Host.RunFrame();
        }
        ((IEndDragHandler)_target).OnEndDrag(_event);
        return null;
    }

    // Type[i].field[j].field ... from the live component of that type
    public static object Resolve(string pPath)
    {
        // "MallManager.mallContent[2].mall" splits into name parts with optional indexes:
        // MallManager, mallContent[2] and mall; the dots between them are not matched.
        Match[] _parts = Regex.Matches(pPath, @"(\w+)(?:\[(\d+)\])?").Cast<Match>().ToArray();
        // The first name is looked up in the assembly that holds FloorManager, then by simple name
        // among the types in GameObject's assembly, such as Camera.
        Type _type = typeof(FloorManager).Assembly.GetType(_parts[0].Groups[1].Value) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == _parts[0].Groups[1].Value);
        if (_type == null)
        {
            throw new ArgumentException("no type " + _parts[0].Groups[1].Value);
        }
        UnityEngine.Object[] _live = UnityEngine.Object.FindObjectsOfType(_type);
        // An index on the first part picks among the live objects of that type, and 0 is used when
        // none is given.
        int _index = _parts[0].Groups[2].Success ? int.Parse(_parts[0].Groups[2].Value) : 0;
        if (_index >= _live.Length)
        {
            throw new ArgumentException("no live " + _parts[0].Value);
        }
        object _value = _live[_index];
        for (int i = 1; i < _parts.Length; i++)
        {
            string _name = _parts[i].Groups[1].Value;
            Type _valueType = _value.GetType();
            // Fields win over properties, and fields may be non-public; properties are found only
            // when public.
            FieldInfo _field = _valueType.GetField(_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            PropertyInfo _property = _field == null ? _valueType.GetProperty(_name) : null;
            if (_field == null && _property == null)
            {
                throw new ArgumentException("no " + _name + " in " + _valueType.Name);
            }
            _value = _field != null ? _field.GetValue(_value) : _property.GetValue(_value);
            if (_parts[i].Groups[2].Success)
            {
                // An index on a later part needs a value that implements IList, such as an array
                // or a List.
                _value = ((IList)_value)[int.Parse(_parts[i].Groups[2].Value)];
            }
            // Any null along the path stops with an error naming the part, e.g. "groundFloor is
            // empty".
            if (_value == null)
            {
                throw new ArgumentException(_parts[i].Value + " is empty");
            }
        }
        return _value;
    }

    static string Show(object pValue)
    {
        if (pValue is BigMoney _money)
        {
            return _money.GetNumberString();
        }
        if (pValue is TMP_Text _text)
        {
            // Rich-text tags become spaces before trimming, so "<b>12</b> coins" shows as "12
            // coins", with " (hidden)" added when the text is not visible.
            return "\"" + Regex.Replace(_text.text, "<[^>]*>", " ").Trim() + "\"" + (_text.gameObject.activeInHierarchy ? string.Empty : " (hidden)");
        }
        if (pValue is GameObject _gameObject)
        {
            return _gameObject.activeInHierarchy ? "shown" : "hidden";
        }
        if (pValue is Component _component)
        {
            return _component.gameObject.activeInHierarchy ? "shown" : "hidden";
        }
        // Strings are excluded here so they print their text instead of a count.
        if (pValue is ICollection _collection && !(pValue is string))
        {
            return _collection.Count + " items";
        }
        return Convert.ToString(pValue, CultureInfo.InvariantCulture);
    }
}
