// Stand-in for UnityEngine.Component/Behaviour/MonoBehaviour: forwards to the GameObject, enabled state, the lifecycle messages, coroutines and InvokeRepeating by name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);

        // The GameObject became active in the hierarchy (or the component was added to an active one), or inactive.
        internal virtual void Activate() { }
        internal virtual void Deactivate() { }
        // Called once before the component is marked destroyed.
        internal virtual void BeforeDestroy() { }

        internal override void DestroyNow()
        {
            // A Transform is skipped here without a word; Unity also refuses to destroy it, but
            // logs an error.
            if (m_Destroyed || this is Transform) return;
            BeforeDestroy();
            m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.activeInHierarchy)
                {
                    if (value) EnableNow(); else DisableNow();
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;

        internal virtual void EnableNow() { }
        internal virtual void DisableNow() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnabledCalled;

        internal override void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Engine.CallMessage(this, "Awake");
                if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            }
            if (enabled) EnableNow();
        }

        internal override void Deactivate()
        {
            DisableNow();
            Engine.StopCoroutines(this, null);
        }

        internal override void EnableNow()
        {
            if (m_EnabledCalled) return;
            m_EnabledCalled = true;
            Engine.CallMessage(this, "OnEnable");
        }

        internal override void DisableNow()
        {
            if (!m_EnabledCalled) return;
            m_EnabledCalled = false;
            Engine.CallMessage(this, "OnDisable");
        }

        internal override void BeforeDestroy()
        {
            if (m_Destroyed) return;
            DisableNow();
            if (m_Awoken) Engine.CallMessage(this, "OnDestroy");
            Engine.Unregister(this);
        }

        /// <summary>
        /// Writes to standard output, unlike Unity, where print is Debug.Log and so would go where
        /// this stub's Debug writes, standard error.
        /// </summary>
        public static void print(object message) => Console.WriteLine(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
    }
}
