using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A jigsaw. Pieces come onto the board as inventory items used on the puzzle (through its
/// ItemCatcher), are dragged around (through the JigsawPieceDragger), join their neighbours
/// (floating assembly) and lock into their final spot (absolute assembly). The puzzle completes
/// when every piece is in place: all fixed in their spots, or, with floating assembly only, all
/// joined into one cluster.
/// 
/// The state string holds one token per piece index: "x" for a piece not on the board, "p" for a
/// loose single piece, and otherwise the index of the root of the piece's cluster (its own index
/// for a root). JigsawAppearance thus shows the pieces that are joined or fixed. One token per
/// piece follows, in the same order: the position "x,y" of a loose root, "-" for any other piece.
/// </summary>
[AddComponentMenu("Activity/Jigsaw/Puzzle")]
public class JigsawPuzzle : Puzzle, IStateListener, ICaughtItemUser
{
	// Data ---

	[SerializeField] private StateBool m_puzzleEnableState;
	[SerializeField] private StateBool m_puzzleCompleteState;
	[SerializeField] private StateString m_stateString;

	[SerializeField] private JigsawPiece[] m_pieces = new JigsawPiece[0];
	[SerializeField] private JigsawPieceDragger m_dragger;
	[SerializeField] private ItemCatcher m_catcher;

	/// Pieces join each other wherever they lie.
	[SerializeField] private bool m_floatingAssembly = true;
	/// Pieces lock into their final spot on the board.
	[SerializeField] private bool m_absoluteAssembly = true;

	[SerializeField] private AudioClip[] m_placementSounds = new AudioClip[0];

	/// The frame the goal points are given in; none means world space.
	public Transform m_finalPieceParent;

	/// The depth of loose pieces; pieces touched later lie in front.
	public float m_loosePieceZ;

	const float s_pieceZSpacing = 1.0f;

	// Properties ---

	public override bool CanBeActive
	{
		get
		{
			if (m_puzzleCompleteState && m_puzzleCompleteState.Value) {
				return false;
			}
			return !m_puzzleEnableState || m_puzzleEnableState.Value;
		}
	}

	// Methods ---

	protected override void Start()
	{
		if (m_puzzleEnableState) {
			StateManager.Subscribe(m_puzzleEnableState, this);
		}
		if (m_dragger) {
			m_dragger.ParentPuzzle = this;
		}
		if (m_catcher) {
			m_catcher.User = this;
		}

		for (int i = 0; i < m_pieces.Length; i++) {
			m_pieces[i].ParentPuzzle = this;
			m_pieces[i].Index = i;
			m_pieces[i].FloatingAssembly = m_floatingAssembly;
			m_pieces[i].AbsoluteAssembly = m_absoluteAssembly;
		}
		LoadState();

		base.Start();
	}

	protected override void OnDestroy()
	{
		if (m_puzzleEnableState) {
			StateManager.Unsubscribe(m_puzzleEnableState, this);
		}
		base.OnDestroy();
	}

	public void OnStateChange()
	{
		if (CanBeActive) {
			Active = true;
		}
	}

	/// <summary>
	/// Starts dragging the cluster of the pressed piece.
	/// </summary>
	public void Drag(JigsawPiece piece, Vector2 position)
	{
		if (!Active || !m_dragger) {
			return;
		}
		JigsawPiece root = piece.ClusterRoot;
		root.Timestamp = Time.time;
		SortPieces();

		m_dragger.transform.position = root.transform.position;
		root.transform.parent = m_dragger.transform;
		m_dragger.GetComponent<Draggable>().OnInputDown(position);
	}

	/// <summary>
	/// Sets the depth of every cluster: fixed ones at the back, then loose ones in the order they
	/// were last touched, the latest in front.
	/// </summary>
	public void SortPieces()
	{
		List<JigsawPiece> roots = new List<JigsawPiece>();
		foreach (JigsawPiece piece in m_pieces) {
			if (piece.Placed && piece.ClusterRoot == piece) {
				roots.Add(piece);
			}
		}

		roots.Sort(delegate(JigsawPiece a, JigsawPiece b) {
			if (a.AbsoluteInPlace != b.AbsoluteInPlace) {
				return a.AbsoluteInPlace ? -1 : 1;
			}
			if (a.Timestamp != b.Timestamp) {
				return a.Timestamp.CompareTo(b.Timestamp);
			}
			return a.Index.CompareTo(b.Index);
		});

		for (int i = 0; i < roots.Count; i++) {
			Vector3 position = roots[i].transform.position;
			roots[i].transform.position = new Vector3(position.x, position.y, m_loosePieceZ - i * s_pieceZSpacing);
		}
	}

	public void CorrectPlacementSFX()
	{
		if (m_placementSounds != null && m_placementSounds.Length > 0) {
			AudioManager.PlaySFX(m_placementSounds);
		}
	}

	/// <summary>
	/// Completes the puzzle once every piece is in place.
	/// </summary>
	public void CheckCompleted()
	{
		if (!Active) {
			return;
		}
		foreach (JigsawPiece piece in m_pieces) {
			if (!piece.Placed) {
				return;
			}
			if (m_absoluteAssembly ? !piece.AbsoluteInPlace : piece.ClusterRoot != m_pieces[0].ClusterRoot) {
				return;
			}
		}

		// Saved first: the completion queue may save the profile at once.
		SaveState();
		StartCoroutine(OnCompleted());
	}

	/// <summary>
	/// Brings the missing pieces onto the board, flies every cluster to its final spot, then
	/// completes.
	/// </summary>
	public override void Skip()
	{
		if (Active) {
			StartCoroutine(_AssembleAndComplete());
		}
	}

	IEnumerator _AssembleAndComplete()
	{
		Active = false;

		foreach (JigsawPiece piece in m_pieces) {
			if (!piece.Placed) {
				PlacePiece(piece);
			}
		}

		List<Coroutine> flights = new List<Coroutine>();
		foreach (JigsawPiece piece in m_pieces) {
			if (piece.ClusterRoot == piece && !piece.AbsoluteInPlace) {
				flights.Add(piece.FlyToGoalPoint());
			}
		}
		foreach (Coroutine flight in flights) {
			yield return flight;
		}

		SaveState();
		StartCoroutine(OnCompleted());
	}

	/// <summary>
	/// A piece whose item is used on the puzzle comes onto the board.
	/// </summary>
	public bool ItemUsed(InventoryItem item)
	{
		if (!Active || item == null) {
			return false;
		}
		foreach (JigsawPiece piece in m_pieces) {
			if (!piece.Placed && piece.m_item == item) {
				PlacePiece(piece);
				SaveState();
				return true;
			}
		}
		return false;
	}

	public List<InventoryItem> DesiredItems()
	{
		List<InventoryItem> items = new List<InventoryItem>();
		if (Active) {
			foreach (JigsawPiece piece in m_pieces) {
				if (!piece.Placed && piece.m_item != null && !items.Contains(piece.m_item)) {
					items.Add(piece.m_item);
				}
			}
		}
		return items;
	}

	/// <summary>
	/// Puts the piece on the board, using up its item if the player holds one.
	/// </summary>
	void PlacePiece(JigsawPiece piece)
	{
		piece.Placed = true;
		if (piece.m_item != null && piece.m_item.Quantity > 0 && piece.m_itemConsumedCountVar) {
			piece.m_itemConsumedCountVar.Value++;
		}
	}

	/// <summary>
	/// Writes the pieces' tokens and the loose roots' positions (see the class summary).
	/// </summary>
	public void SaveState()
	{
		if (!m_stateString) {
			return;
		}

		int count = m_pieces.Length;
		string[] tokens = new string[count * 2];
		for (int i = 0; i < count; i++) {
			JigsawPiece piece = m_pieces[i];
			tokens[count + i] = "-";
			if (!piece.Placed) {
				tokens[i] = "x";
				continue;
			}

			JigsawPiece root = piece.ClusterRoot;
			if (root != piece) {
				tokens[i] = root.Index.ToString(CultureInfo.InvariantCulture);
				continue;
			}

			bool loose = piece.LockedTo == null;
			tokens[i] = (loose && piece.ClusterSize == 1) ? "p" : i.ToString(CultureInfo.InvariantCulture);
			if (loose) {
				Vector3 position = piece.transform.position;
				tokens[count + i] = position.x.ToString("R", CultureInfo.InvariantCulture) + ","
					+ position.y.ToString("R", CultureInfo.InvariantCulture);
			}
		}
		m_stateString.Value = string.Join(" ", tokens);
	}

	/// <summary>
	/// Rebuilds the board from the state string. With no saved state, only the pieces that need
	/// no item are on the board, where the scene put them.
	/// </summary>
	void LoadState()
	{
		string[] tokens = (m_stateString ? m_stateString.Value : string.Empty).Split(' ');
		int count = m_pieces.Length;

		// Every piece on or off the board, and the roots at their places.
		for (int i = 0; i < count; i++) {
			JigsawPiece piece = m_pieces[i];
			string token = TokenAt(tokens, i);
			piece.Placed = token.Length == 0 ? piece.m_item == null : token != "x";
			if (!piece.Placed || (token != "p" && token != i.ToString(CultureInfo.InvariantCulture))) {
				continue;
			}

			Vector2 position;
			if (TryParsePosition(TokenAt(tokens, count + i), out position)) {
				piece.transform.position = new Vector3(position.x, position.y, piece.transform.position.z);
			} else if (token != "p") {
				piece.LockTo(piece);
			}
		}

		// Then every other piece joins its root.
		for (int i = 0; i < count; i++) {
			int root;
			if (m_pieces[i].Placed
				&& int.TryParse(TokenAt(tokens, i), NumberStyles.Integer, CultureInfo.InvariantCulture, out root)
				&& root != i && root >= 0 && root < count && m_pieces[root].Placed) {
				m_pieces[i].LockTo(m_pieces[root]);
			}
		}

		SortPieces();
	}

	static string TokenAt(string[] tokens, int index)
	{
		return index < tokens.Length ? tokens[index] : string.Empty;
	}

	static bool TryParsePosition(string token, out Vector2 position)
	{
		position = Vector2.zero;
		string[] parts = token.Split(',');
		float x, y;
		if (parts.Length != 2
			|| !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			|| !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
			return false;
		}
		position = new Vector2(x, y);
		return true;
	}
}
