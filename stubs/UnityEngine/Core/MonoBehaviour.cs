// Stand-in for the engine's MonoBehaviour and its coroutine and Invoke scheduling. A coroutine runs
// at once up to its first yield; EngineHost resumes it after Update (null, WaitForSeconds in scaled
// time, another coroutine or IEnumerator, WWW, AsyncOperation), at the end of the frame
// (WaitForEndOfFrame) or after the fixed step (WaitForFixedUpdate).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext () { return keepWaiting; }
		public void Reset () { }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitingOn;
		internal float resumeTime;
		internal int resumeFrame;
	}

	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal bool started;

		public static void print (object message) { Debug.Log(message); }

		public Coroutine StartCoroutine (IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }

		public void StopCoroutine (IEnumerator routine) {
			foreach (Coroutine c in coroutines.ToArray()) if (c.routine == routine) EngineHost.StopCoroutine(c);
		}

		public void StopAllCoroutines () {
			foreach (Coroutine c in coroutines.ToArray()) EngineHost.StopCoroutine(c);
		}

		public void Invoke (string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating (string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke (string methodName) { EngineHost.CancelInvoke(this, methodName); }
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance (Type type) {
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}

		public static T CreateInstance<T> () where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
