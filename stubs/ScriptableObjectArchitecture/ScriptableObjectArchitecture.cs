// Stand-in for the ScriptableObjectArchitecture add-on: shared values and events. Components that
// share a value are handed the same reference; an event calls its listeners in order, and a
// listener may add or remove listeners while it runs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    [Serializable]
    public class FloatReference
    {
        public float Value { get; set; }
    }

    [Serializable]
    public class IntReference
    {
        public int Value { get; set; }
    }

    public abstract class GameEvent<T> : ScriptableObject
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> action) => listeners.Add(action);
        public void RemoveListener(Action<T> action) => listeners.Remove(action);

        public void Raise(T value)
        {
            foreach (var listener in listeners.ToArray()) listener(value);
        }
    }

    public class BoolGameEvent : GameEvent<bool> { }

    public class IntGameEvent : GameEvent<int> { }
}
