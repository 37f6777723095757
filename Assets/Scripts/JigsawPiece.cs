/*
 * A jigsaw piece that snaps to matching neighbours or to its own goal and groups with other pieces
 * into clusters. LockTo joins a piece to a cluster by parenting it under the root and offsetting
 * it by the difference between their goal points. ClusterRoot follows the LockedTo links to find
 * that root. A root locked to itself is fixed in place and ignores presses. CheckProximity runs
 * when a drag ends; after a join or a final placement it asks the puzzle for feedback and a
 * completion check.
 */
using System;
using System.Collections;
using UnityEngine;


[AddComponentMenu("Activity/Jigsaw/Puzzle Piece")]
public class JigsawPiece : MonoBehaviour
{
	#region members

    public InventoryItem m_item;
	public StateInt m_itemConsumedCountVar;
	[SerializeField] protected Vector2 m_goalPoint;

	protected bool m_placed;
	protected bool m_locked;

	public JigsawPiece[] m_joinsWith = new JigsawPiece[0];
	protected float m_threshold = 24.0f;
	protected int m_clusterSize = 1;
	#endregion

	#region properties
	public bool Placed
	{
		get
		{
			return m_placed;
		}
		set
		{
			m_placed = value;
			if (m_placed)
			{
				// Placing moves the piece to the puzzle's loose-piece depth, makes it visible and
				// hittable, and stamps the time so SortPieces can order it.
				transform.position = new Vector3(transform.position.x, transform.position.y, ParentPuzzle.m_loosePieceZ);
                Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));

				foreach (Renderer r in GetComponentsInChildren<Renderer>())
					r.enabled = true;
				
				Timestamp = Time.time;
				ParentPuzzle.SortPieces();
			}
			else
			{
                Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));

				foreach (Renderer r in GetComponentsInChildren<Renderer>())
					r.enabled = false;
			}
		}
	}

	public bool AbsoluteInPlace
	{
		get { return ClusterRoot.LockedTo == ClusterRoot; }
	}
	
	public JigsawPiece LockedTo { get; protected set; }
	public JigsawPuzzle ParentPuzzle { get; set; }
	public float Timestamp { get; set; } // For sorting pieces
	
	public bool FloatingAssembly { get; set; }
	public bool AbsoluteAssembly { get; set; } // Stop us floating when we should be fixed
	
	public int Index { get; set; }
	
	public JigsawPiece ClusterRoot
	{
		get
		{
			JigsawPiece root = this;
			// Recurses through LockedTo until it reaches a piece locked to itself or to nothing,
			// and parents this piece under the root it finds.
			if (root.LockedTo != this && root.LockedTo != null)
				root = root.LockedTo.ClusterRoot;
			
			if (root != this && transform.parent != root.transform)
				transform.parent = root.transform;
			return root;
		}
	}
	
	public int ClusterSize
	{
		get
		{
			return m_clusterSize;
		}
		set
		{
			m_clusterSize = value;
		}
	}

	public Vector2 GoalPoint
	{
		get 
		{ 
			if(ParentPuzzle.m_finalPieceParent != null)
			{
				Transform ft = ParentPuzzle.m_finalPieceParent.transform;
				return(Vector2)(ft.transform.TransformPoint(m_goalPoint) - ft.position);
			}
			
			return m_goalPoint; 
		}
		protected set { m_goalPoint = value; }
	}
	#endregion
	#region methods
	public void OnInputDown(Vector2 position)
	{
		if (!AbsoluteInPlace)
			ParentPuzzle.Drag(this, position);
	}
	
	public void OnDragEnded()
	{
		CheckProximity();
		ParentPuzzle.SortPieces();
	}
	
	[ContextMenu("Anchor Goal Here")]
	public void SetGoalAtCurrent()
	{
		if (transform.parent == null)
			m_goalPoint = new Vector2(transform.position.x, transform.position.y);
		else
			m_goalPoint = transform.parent.InverseTransformPoint(transform.position) + transform.parent.position;
	}
	
	public void CheckProximity()
	{
		if (FloatingAssembly)
		{
			bool matchedSomething = false;
			
			for (int i = 0; i < m_joinsWith.Length; i++)
			{
				if (m_joinsWith[i].Placed)
				{
					// The expected offset between the two goals is compared with the current
					// offset. For example, goals 100 apart in x with the pieces 110 apart gives an
					// error of 10, which is under the threshold of 24, so the two clusters join.
					Vector2 delta = GoalPoint - m_joinsWith[i].GoalPoint;
					Vector2 liveDelta = transform.position - m_joinsWith[i].transform.position;
					
					if ((delta - liveDelta).magnitude < m_threshold)
					{
						JigsawPiece theirs = m_joinsWith[i].ClusterRoot, ours = ClusterRoot;
						// Pieces already in the same cluster are skipped, so cluster sizes are not
						// counted twice.
						if (ours != theirs)
							{
								ours.LockTo(theirs);
								matchedSomething = true;
							}
					}
				}
			}
			
			if (matchedSomething)
			{
				ParentPuzzle.CorrectPlacementSFX();
				ParentPuzzle.CheckCompleted();
			}
		}
		
		// Only a cluster root snaps to its goal, and the pieces attached to it move along.
		if (AbsoluteAssembly && ClusterRoot == this)
		{
			if ((GoalPoint - new Vector2(transform.position.x, transform.position.y)).magnitude < m_threshold)
			{
				ParentPuzzle.CorrectPlacementSFX();
				LockTo(this);
				ParentPuzzle.CheckCompleted();
			}
		}
	}
	
	public void MoveToGoalPoint()
	{
		transform.position = new Vector3(GoalPoint.x, GoalPoint.y, transform.position.z);
	}
	
	public void LockTo(JigsawPiece jp)
	{
		if (jp == this)
		{
			MoveToGoalPoint();
		}
		else if (jp != null)
		{
			jp = jp.ClusterRoot;
			// The root takes on this cluster's size and keeps the later of the two timestamps.
			jp.ClusterSize += ClusterSize;
			
			jp.Timestamp = Mathf.Max(Timestamp, jp.Timestamp);
			transform.parent = jp.transform;
			
			transform.position = jp.transform.position + (Vector3)(GoalPoint - jp.GoalPoint);
		}
		
		LockedTo = jp;
	}
	
	public Coroutine FlyToGoalPoint()
	{
		return StartCoroutine(FlyToGoalPointCoroutine());
	}
	
	protected IEnumerator FlyToGoalPointCoroutine()
	{
		Vector3 start = transform.position;
		Vector3 end = new Vector3(GoalPoint.x, GoalPoint.y, transform.position.z);
		
		// Adding Time.deltaTime each frame makes the flight last about one second whatever the
		// frame rate.
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start, end, t);
			yield return 0;
		}
		
		LockTo(this);
		
		ParentPuzzle.SaveState();
	}
	#endregion
}
