// Part of the stand-in for the Unity engine: coroutine handles and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class YieldInstruction { }

  public sealed class Coroutine : YieldInstruction
  {
    internal MonoBehaviour m_owner;
    internal IEnumerator m_routine;
    internal string m_methodName;
    internal bool m_done;
    internal int m_resumeFrame;
    internal float m_resumeTime = -1f;
    internal Coroutine m_waitingOn;
    internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

    internal Coroutine() { }

    internal void Stop()
    {
      m_done = true;
      if (m_owner != null) m_owner.m_coroutines.Remove(this);
    }
  }

  public sealed class WaitForSeconds : YieldInstruction
  {
    internal float m_seconds;
    public WaitForSeconds(float seconds) { m_seconds = seconds; }
  }
}
