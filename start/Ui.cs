// The editor's part for the scene setups: makes UI objects, fills a script's empty fields with children named after
// them, and wires buttons as stored calls (kept by clones).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Ui
{
    public static GameObject Node (string name, Transform parent, bool active = true, float width = 100, float height = 100)
    {
        GameObject go = new GameObject (name);
        go.transform.SetParent (parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2 (width, height);
        go.SetActive (active);
        return go;
    }

    /// <summary>Adds the component (a Button gets its Image too) and fills the game script's empty fields.</summary>
    public static T Add<T> (GameObject go) where T : Component
    {
        return (T)Add (go, typeof(T));
    }

    static Component Add (GameObject go, Type type)
    {
        if (type == typeof(Button) && go.GetComponent<Image> () == null)
            go.AddComponent<Image> ();
        Component c = go.GetComponent (type) ?? go.AddComponent (type);
        return Fill (c);
    }

    public static T Make<T> (string name, Transform parent, bool active = true) where T : Component
    {
        return Add<T> (Node (name, parent, active));
    }

    /// <summary>Every empty object field of a game script gets a new child named after it; an empty Sprite field a blank sprite of that name.</summary>
    public static T Fill<T> (T c) where T : Component
    {
        if (c.GetType ().Assembly != typeof(MenuOnline).Assembly)
            return c;
        for (Type t = c.GetType (); t != typeof(MonoBehaviour); t = t.BaseType) {
            foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (!(f.IsPublic || f.IsDefined (typeof(SerializeField))) || f.GetValue (c) != null)
                    continue;
                if (f.FieldType == typeof(GameObject))
                    f.SetValue (c, Node (f.Name, c.transform));
                else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform))
                    f.SetValue (c, Node (f.Name, c.transform).transform);
                else if (typeof(Component).IsAssignableFrom (f.FieldType) && !f.FieldType.IsAbstract)
                    f.SetValue (c, Add (Node (f.Name, c.transform), f.FieldType));
                else if (f.FieldType == typeof(Sprite))
                    f.SetValue (c, Blank (f.Name));
            }
        }
        return c;
    }

    /// <summary>An inactive panel whose child 0, "dialog", holds the Animator that shows it.</summary>
    public static GameObject Panel (string name, Transform parent)
    {
        GameObject panel = Node (name, parent, false);
        Make<Animator> ("dialog", panel.transform);
        return panel;
    }

    public static Sprite Blank (string name)
    {
        return Sprite.Create (new Texture2D (8, 8) { name = name }, new Rect (0, 0, 8, 8), new Vector2 (0.5f, 0.5f));
    }

    public static Text Text (string name, Transform parent, string text = "")
    {
        Text t = Make<Text> (name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button named after what it does, with a label.</summary>
    public static Button Button (string name, Transform parent, UnityAction onClick)
    {
        Button b = Make<Button> (name, parent);
        Text (name, b.transform, name);
        if (onClick != null)
            b.onClick.AddPersistentListener (onClick);
        return b;
    }

    public static Button Button<T> (string name, Transform parent, UnityAction<T> onClick, T argument)
    {
        Button b = Button (name, parent, null);
        b.onClick.AddPersistentListener (onClick, argument);
        return b;
    }

    /// <summary>Wires an existing object (made for a field) as a button.</summary>
    public static Button Click (GameObject go, UnityAction onClick)
    {
        Button b = Add<Button> (go);
        b.onClick.AddPersistentListener (onClick);
        return b;
    }

    public static RectTransform Size (Component c, float width, float height)
    {
        RectTransform rect = (RectTransform)c.transform;
        rect.sizeDelta = new Vector2 (width, height);
        return rect;
    }
}
