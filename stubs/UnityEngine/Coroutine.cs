// Stand-in for UnityEngine.Coroutine: a running IEnumerator (with the nested ones it yielded) owned
// by a MonoBehaviour; EngineLoop resumes it after Update.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal int m_resumeFrame;
        internal Coroutine m_waitFor;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }
    }
}
