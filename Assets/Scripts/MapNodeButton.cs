/*
 * Drives one clickable room node on the map screen. Its scene list holds the root scene from
 * m_scenes, its non-root scenes, then the non-root path targets of the matching challenge map
 * node, built once and cached. Start decides whether the node is hidden, inaccessible or marked by
 * whether it has tasks, and places the player marker if the current location is one of its scenes.
 * Update fades the hover sprites, hover text and linked task controller in and out. Clicking an
 * available node closes the map and loads its root scene unless the player is already there.
 */
using System;
using System.Collections.Generic;

[UnityEngine.RequireComponent(typeof(Sprite))]
[UnityEngine.RequireComponent(typeof(UnityEngine.Collider))]
public class MapNodeButton : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private string[] m_scenes;
    [UnityEngine.SerializeField]
    private SpriteUV m_availableTaskSpriteUV;
    [UnityEngine.SerializeField]
    private SpriteUV m_noAvailableTaskSpriteUV;
    [UnityEngine.SerializeField]
    private SpriteUV m_notAccessibleSpriteUV;
    [UnityEngine.SerializeField]
    private Sprite m_detailSprite;

    private UnityEngine.Collider m_collider;

    [UnityEngine.SerializeField]
    private UnityEngine.Renderer[] m_hoverSprites;

    [UnityEngine.SerializeField]
    private UnityEngine.Renderer[] m_hoverTextSprites;
    [UnityEngine.SerializeField]
    protected float m_heatSpeed = 4f;
    [UnityEngine.SerializeField]
    protected float m_coolSpeed = 2f;
    [UnityEngine.SerializeField]
    private MapTaskController m_taskController;

    // This is a distinct list of scene names derived from the contents of m_scenes and the challenge map.
    private string[] m_sceneArray;
    /// <summary>
    /// The first entry is kept even if it is a root scene, later root scenes are dropped, and path
    /// names already listed are skipped. Example: m_scenes [A, B, C] with C a root scene name, and
    /// a challenge node with paths to B and D, gives [A, B, D].
    /// </summary>
    private string[] Scenes
    {
        get
        {
            if (m_sceneArray != null)
            {
                return m_sceneArray;
            }
            List<string> sceneList = new List<string>();
            for (int i = 0; i < this.m_scenes.Length; i++)
            {
                if (i == 0)
                {
                    sceneList.Add(this.m_scenes[i]);
                }
                else if (!Map.IsRootSceneName(this.m_scenes[i]))
                {
                    sceneList.Add(this.m_scenes[i]);
                }
            }

            ChallengeMapNode node = ChallengeMap.GetNode(this.m_scenes[0]);
            if (node != null)
            {
                foreach (ChallengeMapPath path in node.m_paths)
                {
                    if (!Map.IsRootSceneName(path.name) && !sceneList.Contains(path.name))
                    {
                        sceneList.Add(path.name);
                    }
                }
            }

            // Cached after the first read, so later changes to m_scenes or the challenge map are
            // not picked up.
            this.m_sceneArray = sceneList.ToArray();

            return this.m_sceneArray;
        }
    }

    public string GetRootSceneName()
    {
        return m_scenes[0];
    }

    public bool IsSceneInList(string sceneName)
    {
        return Array.Exists<string>(this.Scenes,
                        delegate(string s) { return (s.Equals(sceneName)); });
    }

    /// <summary>
    /// Only whether the root scene was visited; accessibility is not checked, so inaccessible
    /// visited nodes still fade on hover.
    /// </summary>
    public bool IsNodeAvailable()
    {
        return NodeVisited();
    }

    public void OnInputUp(UnityEngine.Vector2 position)
    {
        if (!IsNodeAvailable())
        {
            return;
        }

        Map.Open = false;
        // Clicking the node for the current location only closes the map.
        if (!this.m_scenes[0].Equals(StateManager.CurrentLocationVar().Value))
        {
            SceneLoader.LoadSceneThroughBlack(this.m_scenes[0]);
        }
    }

    private void Awake()
    {
        this.m_collider = this.GetComponent<UnityEngine.Collider>();

        // These sprites start up hidden. They'll be enabled when the cursor hovers over them.
        for (int i=0; i<this.m_hoverSprites.Length; i++)
        {
            UnityEngine.Color color = this.m_hoverSprites[i].material.color;
            color.a = 0;
            this.m_hoverSprites[i].material.color = color;
            if (color.a == 0)
            {
                this.m_hoverSprites[i].enabled = false;
            }
        }

        for (int i=0; i<this.m_hoverTextSprites.Length; i++)
        {
            UnityEngine.Color color = this.m_hoverTextSprites[i].material.color;
            color.a = 0;
            this.m_hoverTextSprites[i].material.color = color;
            if (color.a == 0)
            {
                this.m_hoverTextSprites[i].enabled = false;
            }
        }
    }

    private void Start()
    {
        // Unvisited nodes are hidden and unclickable; visited but inaccessible ones show the
        // not-accessible icon and cannot be clicked; the rest show whether any of their scenes has
        // a task.
        if (!NodeVisited())
        {
            this.m_detailSprite.SetSpriteUV(null);
            this.m_collider.enabled = false;
            this.gameObject.renderer.enabled = false;
        }
        else if (!Map.NodeAccessible(this.m_scenes[0]))
        {
            this.m_detailSprite.SetSpriteUV(this.m_notAccessibleSpriteUV);
            this.m_collider.enabled = false;
        }
        else
        {
            bool tasksAvailable = Array.Exists<string>(this.Scenes,
                delegate(string sceneName) {
                    List<string> hints = ChallengeMap.GetActiveHint(sceneName);
                    // A scene counts as having a task when it has exactly one active hint and that
                    // hint does not start with "hintnav-".
                    return (hints.Count == 1) && (!hints[0].StartsWith("hintnav-")); });

            this.m_detailSprite.SetSpriteUV(tasksAvailable ? this.m_availableTaskSpriteUV : this.m_noAvailableTaskSpriteUV);

            // If we're in this scene, put the player mark over the node we came from.
            if (Array.Exists<string>(this.Scenes, delegate(string x) { return (x == StateManager.CurrentLocationVar().Value); }))
            {
                Map.SetPlayerPosition(this.m_detailSprite.transform.localPosition);
            }
        }
    }

    private bool NodeVisited()
    {
        if (this.Scenes.Length <= 0)
        {
            return false;
        }
        // Looks up the state variable named "visited " plus the root scene; if it is missing or
        // not a StateBool, an error is logged and the node counts as unvisited.
        var variable = StateManager.FindVariable("visited " + this.m_scenes[0]) as StateBool;
        if (variable != null)
        {
            return variable.Value;
        }
        UnityEngine.Debug.LogError("Map: Couldn't find stateVar: visited " + m_scenes[0]);
        return false;
    }

    private bool IsNextHintNode()
    {
        return System.Array.Exists<string>(Scenes,
            delegate(string sceneName) { return Map.IsNextHintNode(sceneName); });
    }

    protected void Update()
    {
        // Brighten the rooms and their text for nodes that are hovered over.
        if (this.IsNodeAvailable() && HybridInput.LastHovered == this.gameObject)
        {
            for (int i = 0; i < this.m_hoverSprites.Length; i++)
            {

                this.m_hoverSprites[i].enabled = true;
                UnityEngine.Color color = this.m_hoverSprites[i].material.color;
                // Room sprites gain m_heatSpeed alpha per second and stop at half opacity, while
                // text goes up to full. With the default 4 at 60 frames per second, that is about
                // 0.067 per frame, so half opacity takes about 8 frames.
                color.a = UnityEngine.Mathf.Min(0.5f, color.a + this.m_heatSpeed * UnityEngine.Time.deltaTime);
                this.m_hoverSprites[i].material.color = color;
            }

            for (int i = 0; i < this.m_hoverTextSprites.Length; i++)
            {
                this.m_hoverTextSprites[i].enabled = true;
                UnityEngine.Color color = this.m_hoverTextSprites[i].material.color;
                color.a = UnityEngine.Mathf.Min(1, color.a + this.m_heatSpeed * UnityEngine.Time.deltaTime);
                this.m_hoverTextSprites[i].material.color = color;
            }
            

            if (this.m_taskController)
            {
                m_taskController.AddToAlpha(this.m_heatSpeed * UnityEngine.Time.deltaTime);
            }
        }
        // Dim the rooms and their text for nodes the cursor has moved away from.
        else
        {
            for (int i = 0; i < this.m_hoverSprites.Length; i++)
            {
                UnityEngine.Color color = this.m_hoverSprites[i].material.color;
                // Room sprites fade out from 0.5 at m_coolSpeed per second; with the default 2
                // that takes 0.25 s.
                color.a = UnityEngine.Mathf.Max(0, color.a - this.m_coolSpeed * UnityEngine.Time.deltaTime);
                this.m_hoverSprites[i].material.color = color;

                // Once the sprite is no longer on screen, turn it off.
                if (color.a == 0)
                {
                    this.m_hoverSprites[i].enabled = false;
                }
            }

            for (int i = 0; i < this.m_hoverTextSprites.Length; i++)
            {
                // Re-enabled every frame, then disabled again once alpha reaches zero, so fully
                // faded text stays off.
                this.m_hoverTextSprites[i].enabled = true;
                UnityEngine.Color color = this.m_hoverTextSprites[i].material.color;
                // Text fades at twice m_coolSpeed: from 1 at 4 per second takes 0.25 s, so it
                // finishes with the room sprites.
                color.a = UnityEngine.Mathf.Max(0, color.a - this.m_coolSpeed * 2 * UnityEngine.Time.deltaTime);
                this.m_hoverTextSprites[i].material.color = color;

                // Once the sprite is no longer on screen, turn it off.
                if (color.a == 0)
                {
                    this.m_hoverTextSprites[i].enabled = false;
                }
            }
            

            if (this.m_taskController)
            {
                // The task list fades at the same doubled rate as the text.
                m_taskController.RemoveToAlpha(this.m_coolSpeed * 2 * UnityEngine.Time.deltaTime);
            }
        }
    }
}
