/*
 * Gives each settings subclass a lazily loaded shared asset from Resources at "Build Settings/"
 * plus the type's full name. If none is found, a default in-memory instance is created and cached,
 * so the lookup is not repeated.
 */
using UnityEngine;

public abstract class BuildSettings<T> : ScriptableObject where T : BuildSettings<T> {
    protected static T m_instance;

    protected static string Filename { get { return typeof(T).ToString(); } }
    protected static T Instance {
        get {
            if(m_instance == null) {
                m_instance = Resources.Load("Build Settings/" + Filename, typeof(T)) as T;
                if (!m_instance) {
                    Debug.LogError("Could not find " + Filename + " in Resources! Default values used all around!");
                    m_instance = ScriptableObject.CreateInstance<T>();
                }
            }
            return m_instance;
        }
    }
}
