// Stand-in for the Unity engine: a plain scene graph with only the members that the project's code,
// the start, the example and the tests call. Nothing is rendered and no world-space maths is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies a GameObject with its children and components; the copy has no parent.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Unlike Unity, the copy keeps the original's name with no "(Clone)" suffix, and an
            // original that is not a GameObject fails this cast instead of being copied.
            GameObject copy = ((GameObject)original).Copy();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Takes the object out of its parent, so it is no longer part of the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).transform.parent = null;
        }
    }

    public class GameObject : Object
    {
        List<Component> m_Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.SetOwner(this);
            m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_Components)
            {
                if (component is T found)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Calls the parameterless method of that name, public or not, on every component that has one.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in m_Components)
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                // A method name that no component has does nothing here, whereas Unity's
                // SendMessage by default logs an error when nothing receives it.
                if (method != null)
                    method.Invoke(component, null);
            }
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name);
            copy.activeSelf = activeSelf;
            copy.m_Components.Clear();
            foreach (Component component in m_Components)
            {
                copy.m_Components.Add(component.CopyTo(copy));
            }
            copy.transform = copy.GetComponent<Transform>();
            foreach (Transform child in transform)
            {
                child.gameObject.Copy().transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        internal void SetOwner(GameObject owner)
        {
            m_GameObject = owner;
        }

        internal virtual Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.m_GameObject = owner;
            return copy;
        }

        public T GetComponent<T>() where T : Component
        {
            return m_GameObject.GetComponent<T>();
        }

        /// <summary>
        /// This object's component first, then the children's depth-first, inactive ones included.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            if (found != null)
                return found;
            // Unity's parameterless GetComponentInChildren skips inactive objects; this stub does
            // not, so a hidden child can still be found.
            foreach (Transform child in transform)
            {
                found = child.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        List<Transform> m_Children = new List<Transform>();

        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                if (m_Parent != null)
                    m_Parent.m_Children.Remove(this);
                m_Parent = value;
                if (m_Parent != null)
                    m_Parent.m_Children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.GetEnumerator();
        }

        public Transform FindChild(string name)
        {
            return m_Children.Find(child => child.name == name);
        }

        internal override Component CopyTo(GameObject owner)
        {
            Transform copy = (Transform)base.CopyTo(owner);
            copy.m_Parent = null;
            copy.m_Children = new List<Transform>();
            return copy;
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; }

        public Material[] materials
        {
            // Unity's materials getter hands back instanced copies for this renderer; this stub
            // returns the shared array itself.
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3();
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine, and every IEnumerator it yields, to its end before returning.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity would resume the routine on later frames after each yield; here it finishes
            // before StartCoroutine returns, so any callback it makes has already run.
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator inner)
                    StartCoroutine(inner);
            }
        }
    }

    /// <summary>
    /// A named set of loaded assets; constructing one stands for loading it.
    /// </summary>
    public class AssetBundle : Object
    {
        static List<AssetBundle> s_Loaded = new List<AssetBundle>();
        Object[] m_Assets;

        public AssetBundle(string name, params Object[] assets)
        {
            this.name = name;
            m_Assets = assets;
            s_Loaded.Add(this);
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            return s_Loaded;
        }

        public Object LoadAsset(string name, Type type)
        {
            return Array.Find(m_Assets, asset => asset.name == name && type.IsInstanceOfType(asset));
        }
    }
}
