// The scene's blank placeholders: fills every engine reference that a built scene leaves empty (missing art,
// containers, texts). References the game sets at run time (hidden ones, the tutorial arrows) stay empty.
using System;
using System.Reflection;
using UnityEngine;

public static class Blank
{
    public static void Fill(GameObject pRoot)
    {
        // Passing true includes components on inactive objects, so pop-ups that were built hidden
        // are filled as well.
        foreach (Component _component in pRoot.GetComponentsInChildren<Component>(true))
        {
            Fill(_component);
        }
    }

    static void Fill(Component pComponent)
    {
        Type _type = pComponent.GetType();
        // Components whose type is in GameObject's own assembly, such as Camera, are skipped; only
        // their scripts' public instance fields are examined.
        if (_type.Assembly == typeof(GameObject).Assembly)
        {
            return;
        }
        foreach (FieldInfo _field in _type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields marked HideInInspector and any Transform field named arrow are left empty.
            if (_field.IsDefined(typeof(HideInInspector)) || _field.Name == "arrow" && _field.FieldType == typeof(Transform))
            {
                continue;
            }
            Type _fieldType = _field.FieldType;
            // Only engine object types from GameObject's assembly qualify, such as Transform,
            // while a Button field from the UI assembly does not. The cast makes Unity's
            // overloaded null test apply, so destroyed objects also count as empty.
            if (typeof(UnityEngine.Object).IsAssignableFrom(_fieldType) && _fieldType.Assembly == typeof(GameObject).Assembly && (UnityEngine.Object)_field.GetValue(pComponent) == null)
            {
                // The blank is a new child named after the field, placed under the component's own
                // object.
                _field.SetValue(pComponent, Make(_fieldType, _field.Name, pComponent.transform));
            }
        }
    }

    /// <summary>
    /// Transform and GameObject fields get a bare child; other component types get a child carrying
    /// that component. For RectTransform an Image is added, and the RectTransform that Scenes.Make
    /// already created is returned. Any other engine object goes through its parameterless
    /// constructor.
    /// </summary>
    static object Make(Type pType, string pName, Transform pParent)
    {
        if (pType == typeof(GameObject))
        {
            return Scenes.Make(pName, pParent);
        }
        if (pType == typeof(Transform))
        {
            return Scenes.Make(pName, pParent).transform;
        }
        if (typeof(Component).IsAssignableFrom(pType))
        {
            GameObject _gameObject = Scenes.Make(pName, pParent);
            if (pType == typeof(RectTransform))
            {
                _gameObject.AddComponent<UnityEngine.UI.Image>();
                return _gameObject.GetComponent<RectTransform>();
            }
            return _gameObject.AddComponent(pType);
        }
        return Activator.CreateInstance(pType);
    }
}
