// The host's part of building levels: small helpers that make the objects a scene would hold, with blank placeholders for art.
using System;
using Assets.Casino.Scripts.Global;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Ui
    {
        /// <summary>An object under a parent (a level root when parent is null).</summary>
        public static GameObject Node(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A child object holding one component.</summary>
        public static T Add<T>(string name, Transform parent) where T : Component
        {
            return Node(name, parent).AddComponent<T>();
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        public static Image Picture(string name, Transform parent)
        {
            Image image = Add<Image>(name, parent);
            image.sprite = Sprite.Blank(name);
            return image;
        }

        /// <summary>
        /// A button whose click plays the click sound (SceneManager's, when the first level has
        /// been built) and calls what the scene would wire to it.
        /// </summary>
        public static Button Press(string name, Transform parent, UnityAction onClick = null)
        {
            GameObject go = Node(name, parent);
            go.AddComponent<Image>().sprite = Sprite.Blank(name);
            Button button = go.AddComponent<Button>();
            button.onClick.AddListener(() => { if (SceneManager.Instance != null) SceneManager.Instance.GeneralClickButtonSound(); });
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        public static AudioClip Clip(string name, float length = 1f)
        {
            return AudioClip.Create(name, length);
        }

        public static AudioSource Sound(string name, Transform parent, float length = 1f)
        {
            AudioSource source = Add<AudioSource>(name, parent);
            source.clip = Clip(name, length);
            return source;
        }

        /// <summary>Builds under an inactive root and then activates it, so Awake sees the wired fields, as when a scene loads.</summary>
        public static GameObject Root(string name, Action<Transform> build)
        {
            GameObject root = Node(name, null, false);
            build(root.transform);
            root.SetActive(true);
            return root;
        }
    }
}
