// Plain stand-in for the Unity engine: only the members that the project calls. Objects,
// components, transforms without rotation or scale, and resources read from the program's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name { get; set; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            Object copy = original.Copy();
            if (copy is GameObject gameObject) {
                gameObject.transform.position = position;
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)original.Copy();
        }

        /// <summary>
        /// Nothing here holds engine memory, so there is nothing to free.
        /// </summary>
        public static void Destroy(Object obj) { }

        protected virtual Object Copy() {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object {
        private readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Every object has a transform; a RectTransform among the component types takes its place.
        /// </summary>
        public GameObject(string name, params Type[] componentTypes) {
            this.name = name;
            AddComponent(componentTypes.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in componentTypes.Where(type => !typeof(Transform).IsAssignableFrom(type))) {
                AddComponent(type);
            }
        }

        public Transform transform {
            get { return (Transform)components[0]; }
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type type) {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Calls the parameterless method of that name, public or private, on each component.
        /// </summary>
        public void SendMessage(string methodName) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (Component component in components.ToArray()) {
                MethodInfo method = component.GetType().GetMethod(methodName, flags, Type.EmptyTypes);
                method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        protected override Object Copy() {
            return new GameObject(name, components.Select(component => component.GetType()).ToArray());
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>() where T : Component {
            for (Transform t = transform; t != null; t = t.parent) {
                T found = t.GetComponent<T>();
                if (found != null) {
                    return found;
                }
            }
            return null;
        }
    }

    public class MonoBehaviour : Component { }

    public class Canvas : Component { }

    public class Camera : Component { }

    public class Transform : Component {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 position {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// Setting it keeps the world position.
        /// </summary>
        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 worldPosition = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
                position = worldPosition;
            }
        }

        public void SetAsLastSibling() {
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public int GetSiblingIndex() {
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Bottom-left, top-left, top-right and bottom-right of the rect centred on its position.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray) {
            Vector3 centre = position;
            float halfWidth = sizeDelta.x / 2;
            float halfHeight = sizeDelta.y / 2;
            fourCornersArray[0] = new Vector3(centre.x - halfWidth, centre.y - halfHeight, centre.z);
            fourCornersArray[1] = new Vector3(centre.x - halfWidth, centre.y + halfHeight, centre.z);
            fourCornersArray[2] = new Vector3(centre.x + halfWidth, centre.y + halfHeight, centre.z);
            fourCornersArray[3] = new Vector3(centre.x + halfWidth, centre.y - halfHeight, centre.z);
        }
    }

    public static class RectTransformUtility {
        /// <summary>
        /// For an overlay canvas (no camera) screen and world share their units, so the local point
        /// is the screen point relative to the rect's position.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint) {
            Vector3 rectPosition = rect.position;
            localPoint = new Vector2(screenPoint.x - rectPosition.x, screenPoint.y - rectPosition.y);
            return true;
        }
    }

    public static class Resources {
        /// <summary>
        /// Finds Resources/path.* beside the running program: a .mat file is a Material, any other
        /// file a GameObject named after it; no file gives null.
        /// </summary>
        public static Object Load(string path) {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*").FirstOrDefault() : null;
            if (file == null) {
                return null;
            }
            return Path.GetExtension(file) == ".mat" ? new Material { name = name } : new GameObject(name);
        }
    }
}
