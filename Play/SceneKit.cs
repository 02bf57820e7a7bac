/*
 * Makes the objects, UI elements, wired buttons and touch areas, prefabs and assets of a scene
 * built in code, then gives every serialized field left null the default the editor would. Begin
 * resets the shared state, the asset list and the prefab holder, and FillDefaults walks every
 * behaviour under StandIn.roots and every asset made since. Begin therefore comes before a build
 * and FillDefaults after it, as Scene.Build does. Fill recurses into serializable classes, while
 * Blank picks each missing value: empty collections, empty strings, placeholder children or tiny
 * art.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SpinnyGun.Play
{
    /// <summary>
    /// What the editor does for a scene made in code: objects, UI elements, buttons wired to methods, prefabs, assets,
    /// and Unity's serializer defaults (empty arrays and lists, serializable classes constructed, blank placeholders
    /// for engine objects and art the scene leaves unassigned).
    /// </summary>
    static class SceneKit
    {
        /// <summary>
        /// Every asset made by Asset, kept so FillDefaults can fill it; Begin clears the list.
        /// </summary>
        static readonly List<ScriptableObject> _assets = new List<ScriptableObject>();
        /// <summary>
        /// Holder of all prefabs, made on first use and forgotten by Begin.
        /// </summary>
        static Transform _prefabs;

        public static GameObject Obj(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            // worldPositionStays false keeps the local position, rotation and scale as made; a
            // null parent leaves the object at the scene root.
            go.transform.SetParent(parent, false);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
            => Obj(name, parent, typeof(T)).GetComponent<T>();

        /// <summary>
        /// Adding RectTransform at creation replaces the plain Transform, so the cast holds.
        /// </summary>
        public static RectTransform Ui(string name, Transform parent) => (RectTransform)Obj(name, parent, typeof(RectTransform)).transform;

        /// <summary>A UI object with T and, after it, the other components given.</summary>
        public static T Ui<T>(string name, Transform parent, params Type[] more) where T : Component
            => Obj(name, parent, new[] { typeof(RectTransform), typeof(T) }.Concat(more).ToArray()).GetComponent<T>();

        public static Text Label(string name, Transform parent, string text = "")
        {
            var label = Ui<Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A button wired, as in the editor, to a public method of target.</summary>
        public static Button Button(string name, Transform parent, Object target = null, string method = null)
        {
            var button = Ui<Button>(name, parent);
            // With no target the button gets no listener, and method is ignored.
            if (target != null)
                button.onClick.AddPersistentListener(target, method);
            return button;
        }

        /// <summary>A button wired to a public method of target with a fixed argument, as the inspector allows.</summary>
        public static Button Button(string name, Transform parent, Object target, string method, object argument)
        {
            var button = Ui<Button>(name, parent);
            button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        /// <summary>Blank art: a 1x1 sprite.</summary>
        public static Sprite Art() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

        /// <summary>A silent clip of one second.</summary>
        public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        /// <summary>A touch area wired, as in the editor, to target's pointer down and pointer up methods.</summary>
        public static EventTrigger TouchArea(string name, Transform parent, Object target, string downMethod, string upMethod)
        {
            // The Image makes the area a graphic that UI raycasts can hit, so the EventTrigger
            // receives pointer events.
            var touch = Ui<EventTrigger>(name, parent, typeof(Image));
            var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
            down.callback.AddPersistentListener(target, downMethod);
            var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
            up.callback.AddPersistentListener(target, upMethod);
            touch.triggers.Add(down);
            touch.triggers.Add(up);
            return touch;
        }

        /// <summary>A prefab: kept under an inactive holder, so it is never awake itself, and its clones are active.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            // The holder is made lazily and deactivated at once, before any prefab is placed under
            // it.
            if (_prefabs == null)
            {
                _prefabs = new GameObject("Prefabs").transform;
                _prefabs.gameObject.SetActive(false);
            }
            return Obj(name, _prefabs, components);
        }

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            _assets.Add(asset);
            return asset;
        }

        public static void Begin()
        {
            // Drops the previous build's assets and prefab holder, so a new build fills only its
            // own assets and makes a fresh holder.
            _assets.Clear();
            _prefabs = null;
        }

        /// <summary>Unity's serializer defaults for everything the scene made.</summary>
        public static void FillDefaults()
        {
            // Behaviours under every root, inactive ones included, are filled first, then every
            // asset; assets get no parent, so their object fields get no placeholder children.
            foreach (var root in StandIn.roots)
                foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                    Fill(behaviour, behaviour.transform, 0);
            foreach (var asset in _assets)
                Fill(asset, null, 0);
        }

        static void Fill(object owner, Transform parent, int depth)
        {
            // Caps recursion into nested serializable classes at five levels below the owner,
            // which also stops a class holding its own type from looping forever.
            if (depth > 5)
                return;
            foreach (var f in StandIn.SerializedFields(owner.GetType()))
            {
                var value = f.GetValue(owner);
                // Unity objects are compared with their own !=, so a destroyed object counts as
                // unset.
                if (value is Object o ? o != null : value != null)
                {
                    // A set list or array has each serializable element filled in place; arrays of
                    // primitives, such as int[], are skipped.
                    if (value is IList list && !(value is Array a && a.GetType().GetElementType().IsPrimitive))
                    {
                        foreach (var item in list)
                            if (item != null && IsSerializableClass(item.GetType()))
                                Fill(item, parent, depth + 1);
                    }
                    else if (IsSerializableClass(f.FieldType) && !f.FieldType.IsValueType)
                        Fill(value, parent, depth + 1);
                    // Set fields are never replaced; value types are kept out of recursion because
                    // GetValue returns a boxed copy, and filling it would not reach the field.
                    continue;
                }
                // An unset field gets a blank of its type, which is filled in turn when it is a
                // serializable class; a type with no blank stays unset.
                var blank = Blank(f.FieldType, f.Name, parent);
                if (blank == null)
                    continue;
                f.SetValue(owner, blank);
                if (IsSerializableClass(f.FieldType))
                    Fill(blank, parent, depth + 1);
            }
        }

        /// <summary>
        /// Only plain classes marked Serializable on the type itself, not through inheritance, and
        /// defined outside the core library, so string and List are never walked.
        /// </summary>
        static bool IsSerializableClass(Type t) => !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(object).Assembly;

        static object Blank(Type type, string fieldName, Transform parent)
        {
            // Arrays become empty ones of their element type: a Sprite[] field gets a length-0
            // Sprite array.
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (type == typeof(string))
                return "";
            bool engine = type.Assembly == typeof(Object).Assembly;
            // Engine GameObject and component fields get a placeholder child named after the
            // field, a UI object when the parent is a RectTransform; with no parent this branch is
            // skipped.
            if (engine && parent != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                var placeholder = parent is RectTransform ? Ui(fieldName, parent).gameObject : Obj(fieldName, parent);
                if (type == typeof(GameObject))
                    return placeholder;
                if (typeof(Transform).IsAssignableFrom(type))
                    return placeholder.transform;
                // The component is taken if the placeholder already has one, and added otherwise.
                return placeholder.GetComponent(type) ?? placeholder.AddComponent(type);
            }
            if (type == typeof(Sprite))
                return Art();
            if (type == typeof(AudioClip))
                return Clip(fieldName);
            if (type == typeof(Texture2D) || type == typeof(Texture))
                return new Texture2D(1, 1);
            if (type == typeof(Material))
                return new Material((Shader)null);
            if (type == typeof(Mesh))
                return new Mesh();
            if (type == typeof(TextAsset))
                return new TextAsset("");
            // Other serializable classes are constructed, with non-public constructors allowed;
            // outside the engine a public parameterless one is required, since GetConstructor with
            // EmptyTypes finds only public ones, and abstract classes stay null.
            if (IsSerializableClass(type) && !type.IsAbstract && (engine || type.GetConstructor(Type.EmptyTypes) != null))
                return Activator.CreateInstance(type, true);
            return null;
        }
    }
}
