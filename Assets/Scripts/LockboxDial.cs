using UnityEngine;

public class LockboxDial : MonoBehaviour
{
    //parent puzzle we belong to
    [SerializeField]LockboxParentPuzzle m_parentPuzzle = null;
    [SerializeField]GameObject[] m_dials = null; //list of dials
    [SerializeField]GameObject m_winObject = null;
    [SerializeField]int m_defaultIndex = 0; //start here
    [SerializeField]int m_winIndex = 0;     //win on this index
    /// <summary>
    /// Persisted dial position, used as an index into m_dials. It must stay between 0 and Length-1.
    /// </summary>
    [SerializeField]StateInt m_dialStateInt;    //the storage

    public AudioClip ChangeDialSound;

    //called by DialHolderPuzzle before anyone calls us
    public void InitDial()
    {
        //set default index
        InitDialNumber(m_defaultIndex);
        //update display
        UpdateDialNumber(false);
        //update win gem
        UpdateWinGem();
    }

    // Use this for initialization
    protected void Awake()
    {

    }

    // Use this for initialization
    void Start ()
    {
        UpdateDialNumber(false);
        UpdateWinGem();
    }
	
	// Update is called once per frame
	void Update ()
    {

	}

    //setup initial dial display
    private void InitDialNumber(int idx)
    {
        // Negative indices are not rejected here, and they would fail later in UpdateDialNumber.
        if (idx >= m_dials.Length)
        {
            Debug.LogError("ERROR: Dial Index Out of range!");
            return;
        }
        //set index
        m_dialStateInt.Value = idx;
    }

    //update display
    private void UpdateDialNumber(bool playSound = true)
    {
        //disable other dials
        foreach (GameObject go in m_dials) go.renderer.enabled = false;

        //enabled current
        m_dials[m_dialStateInt.Value].renderer.enabled = true;

        if (playSound)
            AudioManager.PlaySFX(ChangeDialSound);
    }

    //public function to check win
    public bool CheckWin()
    {
        //update display
        UpdateWinGem();

        // Refreshes the gem as a side effect, so checking also reveals which dials are correct.
        return (m_dialStateInt.Value == m_winIndex ? true : false);
    }

    //update win gem display
    private void UpdateWinGem()
    {
        if (m_dialStateInt.Value == m_winIndex)
        {
            m_winObject.renderer.enabled = true;
        }
        //hide gem
        else
        {
            m_winObject.renderer.enabled = false;
        }
    }

    //input callback
    public void OnInputDown()
    {
        if (!m_parentPuzzle.Active)
            return;

        IncDialNumber();
    }

    //increment dial value and wraparound
    private void IncDialNumber()
    {
        m_dialStateInt.Value++;
        // Wraps the dial around. For example, with 4 faces the sequence is 3 to 0.
        if (m_dialStateInt.Value >= m_dials.Length)
            m_dialStateInt.Value = 0;

        UpdateDialNumber(true);
    }

    /// <summary>
    /// Jumps to the winning face with sound but leaves the gem alone. CheckWin updates the gem
    /// afterwards.
    /// </summary>
    public void SetWin()
    {
        //set index
        m_dialStateInt.Value = m_winIndex;
        UpdateDialNumber(true);
    }
}
