/*
 * A queued music or ambience request, ranked first by priority and then by the frame it was made.
 */
using UnityEngine;

public class AudioRequest {
    public AudioClip clip;
    public int priority;
    public int timestamp;
    public AudioRequest(AudioClip clip, int priority) {
        this.clip = clip;
        this.priority = priority;
        this.timestamp = Time.frameCount;
    }
    /// <summary>
    /// Sorting puts the higher priority first (5 before 2), and on a tie the larger frameCount
    /// first.
    /// </summary>
    public static int Compare(AudioRequest a, AudioRequest b) {
        // Priority trumps everything
        if(a.priority < b.priority)
            return 1;
        if(b.priority < a.priority)
            return -1;
        // then test time. Newer is higher priority
        if(a.timestamp < b.timestamp)
            return 1;
        if(b.timestamp < a.timestamp)
            return -1;
        // Assume Equal
        return 0;
    }
}
