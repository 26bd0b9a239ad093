// Stand-in for the Unity engine, not Unity's code: objects, components and their hierarchy as the
// project's scripts use them. Instantiate copies the serialized fields (public or [SerializeField])
// into fresh objects and points references inside the copied hierarchy at the copies, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // A component is copied alone, with no GameObject, unlike Unity, which also clones the
            // GameObject the component is on and all its other components.
            if (!(original is GameObject gameObject))
            {
                map[original] = (Object)Activator.CreateInstance(original.GetType());
            }
            else
            {
                var copy = Copy(gameObject, map);
                copy.name = gameObject.name + "(Clone)";
                copy.transform.SetParent(parent);
            }
            foreach (var pair in map.Where(pair => !(pair.Key is GameObject || pair.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (map[original] is GameObject clone)
            {
                PlayerLoop.Add(clone);
            }
            return (T)map[original];
        }

        /// <summary>The scripts destroy only a ComputeShader copy, which holds nothing here to free.</summary>
        public static void Destroy(Object obj) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.objects.SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                map[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            to.name = from.name;
            for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                    {
                        continue;
                    }
                    var value = field.GetValue(from);
                    if (value is Object reference && map.TryGetValue(reference, out var copy))
                    {
                        value = copy;
                    }
                    else if (value is UnityEventBase unityEvent)
                    {
                        value = unityEvent.Copy(map);
                    }
                    // Values that are neither mapped objects nor events, such as lists, are
                    // assigned as they are, so the copy shares them with the original; Unity gives
                    // the copy its own serialized lists and arrays.
                    field.SetValue(to, value);
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
        }

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return Add(new T());
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return transform.GetComponentInChildren<T>();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws.
            return PlayerLoop.objects.FirstOrDefault(g => g.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var component = t.gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            var component = GetComponent<T>();
            foreach (var child in transform.children)
            {
                if (component != null) break;
                component = child.GetComponentInChildren<T>();
            }
            return component;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(System.Collections.IEnumerator routine)
        {
            PlayerLoop.StopCoroutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }
}
