// Stand-in for the Full Inspector asset: BaseBehavior (a MonoBehaviour whose public auto-properties are serialized too,
// so Instantiate copies them) and the inspector attributes, which are editor hints only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FullInspector
{
    public abstract class BaseBehavior : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField] List<object> _serializedState;

        protected virtual void Awake() { }

        // Public auto-properties with a getter and setter, as Full Inspector serializes them.
        IEnumerable<PropertyInfo> SerializedProperties()
        {
            for (var t = GetType(); t != typeof(BaseBehavior); t = t.BaseType)
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (p.GetMethod != null && p.GetMethod.IsPublic && p.SetMethod != null && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0
                        && p.GetMethod.IsDefined(typeof(CompilerGeneratedAttribute), false))
                        yield return p;
        }

        public void OnBeforeSerialize() { _serializedState = SerializedProperties().Select(p => p.GetValue(this)).ToList(); }

        public void OnAfterDeserialize()
        {
            if (_serializedState == null) return;
            int i = 0;
            foreach (var p in SerializedProperties()) p.SetValue(this, _serializedState[i++]);
            _serializedState = null;
        }
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class ShowInInspectorAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorDisabledAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorButtonAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorSkipInheritanceAttribute : Attribute { }
    /// <summary>
    /// The order given is dropped in this stub, while Full Inspector's attribute keeps it as Order
    /// to sort members in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorOrderAttribute : Attribute { public InspectorOrderAttribute(double order) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorNameAttribute : Attribute { public InspectorNameAttribute(string displayName) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorShowIfAttribute : Attribute { public InspectorShowIfAttribute(string memberName) { } }
}
