// Stand-in for UnityEngine.MonoBehaviour: Awake, Start, Update and coroutines as the engine calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo> ();

		private List<Coroutine> coroutines = new List<Coroutine> ();
		private bool started;

		/// <summary>A copy made by Instantiate starts afresh: no coroutines, Start still to come.</summary>
		internal void ResetRuntimeState ()
		{
			coroutines = new List<Coroutine> ();
			started = false;
		}

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine (routine);
			coroutine.Advance ();
			if (!coroutine.done) {
				coroutines.Add (coroutine);
			}
			return coroutine;
		}

		/// <summary>Start before the first Update, then Update, then the coroutines that are ready.</summary>
		internal void RunFrame ()
		{
			if (!started) {
				started = true;
				IEnumerator start = Invoke ("Start") as IEnumerator;
				if (start != null) {
					StartCoroutine (start);
				}
			}
			if (destroyed || !enabled) {
				return;
			}
			Invoke ("Update");
			foreach (Coroutine coroutine in coroutines.ToArray ()) {
				if (coroutine.Ready ()) {
					coroutine.Advance ();
				}
			}
			coroutines.RemoveAll (c => c.done);
		}

		/// <summary>Calls a message method of this behaviour, whatever its access, as the engine does.</summary>
		internal object Invoke (string message)
		{
			MethodInfo method = FindMessage (GetType (), message, Type.EmptyTypes);
			return method == null ? null : method.Invoke (this, null);
		}

		/// <summary>Calls a message method that takes one bool, as the engine calls OnApplicationPause and OnApplicationFocus.</summary>
		internal void Invoke (string message, bool value)
		{
			MethodInfo method = FindMessage (GetType (), message, new Type[] { typeof(bool) });
			if (method != null) {
				method.Invoke (this, new object[] { value });
			}
		}

		private static MethodInfo FindMessage (Type type, string message, Type[] parameters)
		{
			string key = type.FullName + "." + message + "(" + parameters.Length + ")";
			MethodInfo method;
			lock (messages) {
				if (!messages.TryGetValue (key, out method)) {
					for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
						method = t.GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
					}
					messages [key] = method;
				}
			}
			return method;
		}
	}
}
