using UnityEngine;

[AddComponentMenu("Utilities/Static Init")]
public class StaticInit : MonoBehaviour {
    public TextAsset m_challengeGraph;
    private void Awake()
    {
        // Loads the challenge map when this object wakes.
        ChallengeMap.Load();
    }
}
