// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and the script attributes.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _engineGameObject;
		internal bool _engineAwoken, _engineEnableSent, _engineStarted;

		public GameObject gameObject { get { return _engineGameObject; } }
		public Transform transform { get { return _engineGameObject._transform; } }
		public override string name { get { return _engineGameObject.name; } set { _engineGameObject.name = value; } }
		public string tag { get { return _engineGameObject.tag; } set { _engineGameObject.tag = value; } }
		public bool CompareTag(string tag) { return _engineGameObject.CompareTag(tag); }

		// Whether the component counts as enabled (Behaviour, Collider and Renderer can be switched off).
		internal virtual bool IsEnabled { get { return true; } }
		// Engine-side reaction of built-in components to becoming enabled and active, or not.
		internal virtual void OnEngineEnable(bool enabled) { }

		public Component GetComponent(Type type) { return _engineGameObject.GetComponent(type); }
		public T GetComponent<T>() { return _engineGameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _engineGameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return _engineGameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return _engineGameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return _engineGameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return _engineGameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return _engineGameObject.GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return _engineGameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _engineGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _engineGameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return _engineGameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return _engineGameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _engineGameObject.GetComponentsInParent<T>(includeInactive); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SendMessage(string methodName) { _engineGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _engineGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _engineGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _engineGameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { _engineGameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { _engineGameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _engineGameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _engineGameObject.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName) { _engineGameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { _engineGameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { _engineGameObject.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { _engineGameObject.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; Engine.RefreshComponent(this); }
		}
		public bool isActiveAndEnabled { get { return _engineEnableSent; } }
		internal override bool IsEnabled { get { return _enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only runs the type's constructor, non-public ones included; no Awake or OnEnable is
		/// sent, whereas Unity calls both on a ScriptableObject it creates.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class TrackedReference { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
		public string oldName { get; private set; }
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed. " + message); }
	}
}
