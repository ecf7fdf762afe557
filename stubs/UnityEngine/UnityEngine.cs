// A plain stand-in of the game engine's scripting API, not the engine: only the members that the
// scripts and the example call. It keeps the scene's objects, copies and destroys them as the
// engine does, and runs them in a frame loop with held keys; there is no renderer, sound or device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Unlike Unity, Object has no overloaded equality, so a destroyed object never compares equal
    /// to null here.
    /// </summary>
    public class Object {
        public string name;

        // Copies a GameObject with its components and children; references that point into the
        // original now point at the copy's parts, and each renderer gets its own material.
        public static Object Instantiate(Object original) {
            var map = new Dictionary<Object, Object>();
            // Only GameObjects can be copied here, and any other Object throws on this cast;
            // Unity's Instantiate also copies a component together with its object.
            var copy = Copy((GameObject)original, map);
            // The copy is always active here, while Unity's copy of an inactive original stays
            // inactive.
            copy.active = true;
            foreach (var component in map.Values.OfType<Component>()) {
                for (var type = component.GetType(); type != null; type = type.BaseType) {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        var value = field.GetValue(component);
                        if (value is Material material) {
                            field.SetValue(component, new Material { color = material.color });
                        } else if (value is Object part && map.TryGetValue(part, out var mapped)) {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map) {
            var copy = new GameObject(original.name) { active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components) {
                var part = (Component)component.MemberwiseClone();
                if (part is MonoBehaviour behaviour) {
                    behaviour.started = false;
                }
                map[component] = part;
                copy.components.Add(part);
            }
            foreach (var child in original.transform.children) {
                Copy(child.gameObject, map).transform.parent = copy.transform;
            }
            return copy;
        }

        // The object and its children leave the scene at the end of the frame.
        public static void Destroy(Object obj) {
            // Only GameObjects are handled; destroying a component does nothing here, whereas
            // Unity removes that component.
            if (obj is GameObject gameObject) {
                gameObject.destroyed = true;
                foreach (var child in gameObject.transform.children) {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    public class GameObject : Object {
        internal static List<GameObject> scene = new List<GameObject>();

        internal List<Component> components = new List<Component>();

        internal bool active = true;

        internal bool destroyed;

        public Transform transform { get; }

        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        internal bool running => active && !destroyed && (transform.parent == null || transform.parent.gameObject.running);

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value) {
            active = value;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        internal void Call(string method) {
            // Only Start and Update are ever called through this; unlike Unity, Awake, OnEnable
            // and OnDestroy never run here.
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    // A child's position follows its parent's: it is kept relative to the parent.
    public class Transform : Component {
        private Vector3 local;

        private Transform parentTransform;

        internal List<Transform> children = new List<Transform>();

        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Vector3 position {
            // There is no rotation or scale here: a child's world position is its parent's plus
            // its offset, and, unlike Unity, localScale never affects children.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set {
                var origin = parentTransform == null ? new Vector3(0f, 0f, 0f) : parentTransform.position;
                local = new Vector3(value.x - origin.x, value.y - origin.y, value.z - origin.z);
            }
        }

        // Setting a parent keeps the world position.
        public Transform parent {
            get { return parentTransform; }
            set {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) {
            return children[index];
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0f) {
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf {
        public static float Max(float a, float b) {
            return Math.Max(a, b);
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode {
        Escape, Space, W, A, S, D, UpArrow, DownArrow, RightArrow, LeftArrow,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3,
        Joystick2Button0, Joystick2Button1, Joystick2Button2, Joystick2Button3,
        Joystick3Button0, Joystick3Button1, Joystick3Button2, Joystick3Button3,
        Joystick4Button0, Joystick4Button1, Joystick4Button2, Joystick4Button3,
        Joystick5Button0, Joystick5Button1, Joystick5Button2, Joystick5Button3,
        Joystick6Button0, Joystick6Button1, Joystick6Button2, Joystick6Button3,
        Joystick7Button0, Joystick7Button1, Joystick7Button2, Joystick7Button3,
        Joystick8Button0, Joystick8Button1, Joystick8Button2, Joystick8Button3
    }

    public static class Input {
        public static bool GetKey(KeyCode key) {
            return Engine.held.Contains(key);
        }
    }

    public static class Application {
        public static void Quit() {
            // This only sets a flag for the host loop, whereas Unity closes the player.
            Engine.quitAsked = true;
        }
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) {
            // The float range excludes max here, while Unity's includes it.
            return min + (float)random.NextDouble() * (max - min);
        }

        // The max is excluded.
        public static int Range(int min, int max) {
            return random.Next(min, max);
        }
    }

    public class Sprite : Object {
    }

    public class Material {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;

        public Material material = new Material();
    }

    public class AudioClip : Object {
    }

    // There is no sound device: playing and stopping do nothing.
    public class AudioSource : Component {
        public AudioClip clip;

        public void Stop() {
        }

        public void PlayOneShot(AudioClip clip) {
        }
    }

    // The host's part, which the engine's player does: the frame loop, held keys and quitting.
    public static class Engine {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool quitAsked;

        // Empties the scene, for a new one.
        public static void Reset() {
            GameObject.scene.Clear();
            held.Clear();
            quitAsked = false;
        }

        // One frame: Start once for each live behaviour before its first Update, then Update;
        // behaviours of inactive and destroyed objects do not run.
        public static void RunFrame(float deltaTime, IEnumerable<KeyCode> keys) {
            Time.deltaTime = deltaTime;
            held = new HashSet<KeyCode>(keys);
            var behaviours = GameObject.scene.Where(g => g.running).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started)) {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.gameObject.running)) {
                behaviour.Call("Update");
            }
            foreach (var gameObject in GameObject.scene.Where(g => g.destroyed)) {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
            }
            GameObject.scene.RemoveAll(g => g.destroyed);
        }
    }
}
