using UnityEngine;

[AddComponentMenu("Utilities/Static Init")]
public class StaticInit : MonoBehaviour {
    public TextAsset m_challengeGraph;
    private void Awake()
    {
        // Loads the challenge map, and once with it the challenge graph, when this object wakes.
        if (ChallengeMap.s_instance == null) ChallengeGraph.Initialize(m_challengeGraph);
        ChallengeMap.Load();
    }
}
