/*
 * Loads the node graph from the XML text resource "ChallengeMap" into one static instance, then
 * answers node lookups and hint queries from it. Load must run first. It fills a name-keyed
 * dictionary from the deserialized list and then empties that list, so later code reaches nodes
 * only through GetNode.
 */
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Challenge Map
/// </summary>
[XmlRoot("world")]
public class ChallengeMap
{
	[XmlIgnore]
	public	static	ChallengeMap	s_instance;			//Instance
	
	[XmlArray("map"), XmlArrayItem("node")]
    public	List<ChallengeMapNode>	m_nodes;			//All waypoints in the level
    /// <summary>
    /// Built by Load from m_nodes. Keys match names exactly, and for a repeated name the first node
    /// read is kept.
    /// </summary>
    private Dictionary <string, ChallengeMapNode>   m_nodesDictionary;
    

    [XmlIgnore]
    public	ChallengeMapAStar	m_pathFinder = new ChallengeMapAStar();					//Pathfinder

	[XmlIgnore]
	public	static	ChallengeMapAStar	Pathfinder															{ get { return s_instance.m_pathFinder			; } }

    public static void Load()
    {
        float StartTime = Time.realtimeSinceStartup;


        // A second call only warns and leaves the loaded map unchanged.
        if ( s_instance != null )
        {
            Debug.LogWarning("ChallengeMap has already been loaded");
            return;
        }

        TextAsset ta = Resources.Load("ChallengeMap") as TextAsset;
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ChallengeMap));
        s_instance = xmlSerializer.Deserialize( new StringReader(ta.text) ) as ChallengeMap;

        s_instance.m_nodesDictionary = new Dictionary<string,ChallengeMapNode>();
        foreach (ChallengeMapNode node  in s_instance.m_nodes )
        {
            if (!s_instance.m_nodesDictionary.ContainsKey(node.name))
            {
                s_instance.m_nodesDictionary.Add(node.name, node);
            }
            else
            {
                Debug.LogWarning("Duplicate Node in ChallengeMap: " + node.name);
            }
        }
        // From here the list is empty with no reserved storage, and the dictionary holds the
        // nodes.
        s_instance.m_nodes.Clear();
        s_instance.m_nodes.Capacity = 0;

        Debug.Log("ChallangeMap Loaded in " + (Time.realtimeSinceStartup - StartTime) + "s");
    }

    /// <summary>
    /// Returns null both before Load and for an unknown name.
    /// </summary>
    static public ChallengeMapNode GetNode(string name)
    {
        if (s_instance == null)
        {
            Debug.LogWarning("ChallengeMap has not been loaded");
            return null;
        }
        if (s_instance.m_nodesDictionary.ContainsKey(name))
        {
            return (ChallengeMapNode)s_instance.m_nodesDictionary[name];
        }
        return null;
    }

    static public List<string> GetActiveHint(string name)
    {
        if (s_instance == null)
        {
            Debug.LogWarning("ChallengeMap has not been loaded");
            return null;
        }

        ChallengeMapNode node = GetNode( name );

        if ( node != null )
        {
            return node.ActiveHint;
        }

        // An unknown name gives an empty list, while an unloaded map gives null.
        return new List<string>();
    }
}
