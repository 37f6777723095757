/*
 * Drives a single map overlay through the static Open property, which slides one Map instance on
 * or off screen and plays optional sounds. Opening also instantiates the page prefab that contains
 * the current location under the page parent. Awake registers the instance, records the open
 * position, hooks hint and interact-tip events and then forces a close. Start gathers root scene
 * names from every page prefab. The static queries answer whether a node is the current location
 * or reachable from the player's node through ChallengeMap's pathfinder. Apart from Open's setter,
 * they expect Awake to have set the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
    /// <summary>
    /// The first Map to run Awake. All static members act on this instance.
    /// </summary>
    private static Map m_instance;
    private static AStar m_astar = new AStar();
    private HashSet<string> m_rootSceneNames = new HashSet<string>();
    private static bool m_bMapVisible;
    private static GameObject m_currentPageObject;
    private Vector3 m_openPosition;
    private List<string> m_nextHintNodes = new List<string>();
    /// <summary>
    /// Start node for reachability checks. It is refreshed only when the map is shown.
    /// </summary>
    private ChallengeMapNode m_playerWorldNode;

    [SerializeField]
    private AudioClip m_mapOpenSound;

    [SerializeField]
    private AudioClip m_mapCloseSound;

    [SerializeField]
    private AudioClip[] m_pageTurnSound;

    [SerializeField]
    private GameObject m_mapPageParent;

    [SerializeField]
    private GUISkin m_guiSkin;

    [SerializeField]
    private MapPage[] m_mapPagePrefabs;

    [SerializeField]
    private Sprite m_playerPositionSprite;

    [SerializeField]
    private Vector3 m_playerPositionSpriteOffset;

    //=========================================================================

    public static bool Open
    {
        get { return m_bMapVisible; }

        set
        {
            if (m_instance == null)
            {
                Debug.LogWarning("Map: Trying to open/close map, but there's no instance yet.");
                return;
            }

            // Only real transitions act, so setting the current value again plays no sound and
            // moves nothing.
            if (value && m_bMapVisible == false)
            {
                if (m_instance.m_mapOpenSound != null)
                {
                    AudioManager.PlaySFX(m_instance.m_mapOpenSound);
                }
                ShowMap();
            }
            if (!value && m_bMapVisible)
            {
                if (m_instance.m_mapCloseSound != null)
                {
                    AudioManager.PlaySFX(m_instance.m_mapCloseSound);
                }
                HideMap();
            }
        }
    }

    public static void SetPlayerPosition(Vector3 playerPosition)
    {
        m_instance.m_playerPositionSprite.transform.localPosition =
            playerPosition + m_instance.m_playerPositionSpriteOffset;
    }

    public static void ShowMapPage(MapPage page)
    {
        LoadMapPage(page);
    }

    public static bool IsNextHintNode(string nodeName)
    {
        return m_instance.m_nextHintNodes.Exists(
            delegate(string n) {
                return n.Equals(nodeName);
            });
    }

    public static bool IsRootSceneName(string nodeName)
    {
        return m_instance.m_rootSceneNames.Contains(nodeName);
    }

    public static bool NodeAccessible(string nodeName)
    {
        // The player's current location counts as accessible without pathfinding.
        if (nodeName.Equals(StateManager.CurrentLocationVar().Value))
        {
            return true;
        }

        // The start node reflects the location at the last ShowMap, not any move made since then.
        ChallengeMap.Pathfinder.FindPath(m_instance.m_playerWorldNode, ChallengeMap.GetNode(nodeName), false);

        if (ChallengeMap.Pathfinder.Solution.Count >= 2)
        {
            return true;
        }

        return false;
    }

    //=========================================================================

    private static void HideMap()
    {
        m_bMapVisible = false;
        // Move out of view
        m_instance.transform.position = m_instance.m_openPosition + new Vector3(0, -800, 0);
    }

    private static void ShowMap()
    {
        m_bMapVisible = true;
        // Move into view
        m_instance.transform.position = m_instance.m_openPosition;
        // The player node and page are chosen from the location at the moment of opening.
        string currentLocationName = StateManager.CurrentLocationVar().Value;
        m_instance.m_playerWorldNode = ChallengeMap.GetNode(currentLocationName);
        MapPage pagePrefab = GetPagePrefabForScene(currentLocationName);
        // If no page prefab contains the scene, this returns early and the previously loaded page
        // stays.
        LoadMapPage(pagePrefab);
    }

    private static void LoadMapPage(MapPage page)
    {
        if (page == null)
        {
            return;
        }

        // A destroyed object also tests false here, so it is not destroyed twice.
        if (m_currentPageObject)
        {
            Destroy(m_currentPageObject);
        }

        // Parks the marker far off-screen, so it stays hidden on the new page until
        // SetPlayerPosition places it.
        m_instance.m_playerPositionSprite.transform.localPosition = new Vector3(10000f, 0f, 0f);

        m_currentPageObject = GameObject.Instantiate(page.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
        // Parenting first and then zeroing localPosition seats the page at the parent's origin.
        m_currentPageObject.transform.parent = m_instance.m_mapPageParent.transform;
        m_currentPageObject.transform.localPosition = Vector3.zero;
    }

    private static MapPage GetPagePrefabForScene(string sceneName)
    {
        // Returns the first prefab whose page holds the scene, or null if none does.
        return Array.Find(m_instance.m_mapPagePrefabs,
            delegate(MapPage page) {
                return page.IsSceneOnPage(sceneName);
            }
        );
    }

    //=========================================================================

    protected void Awake()
    {
        // A later instance is not registered, but it still records its position, adds hooks and
        // closes the map.
        if (m_instance != null)
        {
            Debug.LogWarning("Map: Multiple instances of Map singleton.");
        }
        else
        {
            m_instance = this;
        }
        m_openPosition = transform.position;
        // Each Awake adds these delegates, and none are removed here.
        HintStatus.OnHint += delegate() {
            Open = false;
        };
        InteractTip.Suppressors.Add(delegate() {
            return Open;
        });
        // Forcing visible first makes the close below pass the transition check, so HideMap moves
        // the map off screen. The close sound plays if one is set.
        m_bMapVisible = true;
        Open = false;
    }

    private void Start()
    {
        foreach (MapPage mapPage in m_mapPagePrefabs)
        {
            // UnionWith drops names shared by several pages.
            m_rootSceneNames.UnionWith(mapPage.GetRootSceneNames());
        }
    }
}
