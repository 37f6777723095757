/*
 * Runs the battle puzzle, in which five guardians sit on an ellipse around a disc that the player
 * turns to pick one, raise it and then attack the boss. An attack only counts when the front
 * guardian's index equals BossStaff, and StaffSwap changes that value every seven seconds among
 * the guardians not yet used. Each hit marks its entry in GuardiansUsed. Once all are marked,
 * CheckComplete disables colliders and runs OnCompleted. AttackReady is set and cleared by the
 * guardians through Raised and Lowered and is also cleared after every attack, while Rotate stops
 * a second rotation from starting during one in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleController : Puzzle, IStateListener
{
    public AudioClip[] m_successSounds = new AudioClip[] { };
    public AudioClip[] m_failSounds = new AudioClip[] { };

    public StateBool m_puzzleEnableState;
    public StateBool m_puzzleCompleteState;
    public SpriteAnimation m_correctEntryAnim;
    public Sprite[] m_failSprites;
    public Transform Disc;
    public List<StateBool> GuardiansUsed;
    public List<BattleGuardians> Guardians;
    List<Transform> GuardianTrans;
    public BattleBoss Boss;
    public StateInt BossStaff;
    /// <summary>
    /// True while RotateTo is turning the disc, and StartRotate ignores requests during that time.
    /// </summary>
    bool Rotate;
    bool Clockwise;
    /// <summary>
    /// Set by a guardian's Raise and cleared by Lower or Remove and by every Attack, and it gates
    /// both attacking and rotating.
    /// </summary>
    bool AttackReady;
    /// <summary>
    /// CurrentGuardian is the guardian at the front, used to index Guardians and GuardiansUsed, and
    /// TargetGuardian is where the rotation in progress will stop.
    /// </summary>
    int CurrentGuardian, TargetGuardian;

    /// <summary>
    /// Semi-axes of the ellipse that the guardians are laid out on, with xRadius horizontal and
    /// yRadius vertical.
    /// </summary>
    public float xRadius, yRadius;


    public void Raised()
    {
        AttackReady = true;
    }
    public void Lowered()
    {
        AttackReady = false;
    }
    public bool CanAttack()
    {
        return AttackReady;
    }

    /// <summary>
    /// A hit happens when the front guardian's index equals BossStaff.Value: the guardian is
    /// removed, marked used, the boss reacts and completion is checked. A miss just lowers the
    /// guardian. AttackReady ends up false either way, so each raise allows one attack.
    /// </summary>
    public void Attack()
    {
        if (CurrentGuardian == BossStaff.Value)
        {
            Guardians[CurrentGuardian].Remove();
            Appearance.CrossfadeTime = 0.4f;
            GuardiansUsed[CurrentGuardian].Value = true;
            AttackReady = false;
            Boss.Attacked();
            CheckComplete();
        }
        else
        {
            Guardians[CurrentGuardian].Lower();
            AttackReady = false;
        }
        
    }

    //**************Disc Rotation ******************

    public void StartRotate(bool clockwise)
    {
        if (Rotate)
            return;
        // A raised guardian is lowered instead of rotating, so readiness never carries over to a
        // different guardian.
        if (AttackReady)
        {
            Guardians[CurrentGuardian].Lower();
            return;
        }
        // The departing guardian stops taking clicks, and RotateTo re-enables whichever guardian
        // the disc stops on.
        Guardians[CurrentGuardian].SetGuardState(false);
        Clockwise = clockwise;
        Rotate = true;

        //search for next nonpressed
        bool SearchingNewGuard = false;
        int Amount = 0;
        for(int i=0; i < GuardiansUsed.Count; i++)
        {
            if(!GuardiansUsed[i].Value)
            {
                SearchingNewGuard = true;
               
            }
            else
            {
                Amount++;
            }
        }
        // The search below only runs when at least one guardian is unused, which guarantees the
        // while loop finds one.
        if (!SearchingNewGuard)
        {
            return;
        }
        // Steps one slot at a time, down for clockwise and up otherwise, wrapping within 0..4,
        // until an unused guardian is found. Example: current 0, clockwise, guardian 4 used and
        // guardian 3 unused gives 0 → -1 → 4 (used) → 3, so the target is 3. If only the current
        // guardian is unused, the walk comes back around to it.
        TargetGuardian = CurrentGuardian;
        while(SearchingNewGuard)
        {
            
            if(Clockwise)
            {
                TargetGuardian--;
            }
            else
            {
                TargetGuardian++;
            }
            if(TargetGuardian < 0)
            {
                // Wrapping by five matches the 72-degree spacing, since 5 × 72 = 360.
                TargetGuardian += 5;
            }
            else if (TargetGuardian > 4)
            {
                TargetGuardian -= 5;
            }
            if(!GuardiansUsed[TargetGuardian].Value)
            {
                SearchingNewGuard = false;
                break;
            }
            
        }
        Debug.Log(TargetGuardian);
        StartCoroutine(RotateTo());
    }


    IEnumerator RotateTo()
    {
       
        // Disc angle for the target slot, for example guardian 3 gives 216 degrees.
        int TargetZ = 72 * TargetGuardian;
        if (Clockwise)
        {
            // This first 2-degree step runs before the distance check. Even when the target equals
            // the starting slot, the disc moves and the loop below does not end at once.
            Disc.Rotate(0, 0, -2, Space.Self);
        }
        else
        {
            Disc.Rotate(0, 0, 2, Space.Self);
        }
        
        float y = 0;
        // Places guardian i at disc angle minus 72·i on the ellipse, with x = -sin·xRadius and y =
        // cos·yRadius. An angle of 0 puts a guardian at the top (0, yRadius), and 90 puts it at
        // the left (-xRadius, 0).
        float angle = Disc.localRotation.eulerAngles.z;
        for (int i = 0; i < GuardianTrans.Count; i++)
        {
            //get the angle in radians
            float x = Mathf.Sin((Mathf.PI / 180) * angle) * xRadius;
            //calculate the position
            y = Mathf.Cos((Mathf.PI / 180) * angle) * yRadius;
            //set the position as offset from our center8
            GuardianTrans[i].localPosition = new Vector3(-x, y, GuardianTrans[i].localPosition.z);
            angle -= 72;
            if (angle >= 360)
                angle -= 360;
            if (angle <= 0)
                angle += 360;
        }
        yield return 0;
        // Turns 2 degrees per frame until within 1 degree of TargetZ. DeltaAngle handles the wrap,
        // so 359 against 0 counts as 1 degree apart.
        while(Mathf.Abs(Mathf.DeltaAngle(Disc.localRotation.eulerAngles.z, TargetZ)) > 1)
        {
            if (Clockwise)
            {
                Disc.Rotate(0, 0, -2, Space.Self);
            }
            else
            {
                Disc.Rotate(0, 0, 2, Space.Self);
            }
            float x = 0;
            y = 0;
            angle = Disc.localRotation.eulerAngles.z;
            for (int i = 0; i < GuardianTrans.Count; i++)
            {
                //get the angle in radians
                 x = Mathf.Sin((Mathf.PI / 180) * angle) * xRadius;
                //calculate the position
                 y = Mathf.Cos((Mathf.PI / 180) * angle) * yRadius;
                //set the position as offset from our center8
                GuardianTrans[i].localPosition = new Vector3(-x, y, GuardianTrans[i].localPosition.z);
                angle -= 72;
                if (angle >= 360)
                    angle -= 360;
                if (angle <= 0)
                    angle += 360;
            }
            yield return 0;
        }
        // Sets the exact target angle, which rebuilds the whole rotation, so X becomes 60 degrees
        // and Y becomes 0 whatever they were before.
        Quaternion rot = new Quaternion();
        rot.eulerAngles = new Vector3(60, 0, TargetZ);
        Disc.localRotation = rot;
        // The front index, the Rotate flag and the new guardian's input are all updated only once
        // the disc has settled.
        CurrentGuardian = TargetGuardian;
        Rotate = false;
        Guardians[CurrentGuardian].SetGuardState(true);
    }





    /// <summary>
    /// Clears the used flags unless the puzzle is already complete, enables guardian 0 to match
    /// CurrentGuardian's default of 0, lays the guardians out from the disc's current angle, then
    /// either locks the puzzle or starts the staff swapping.
    /// </summary>
    protected override void Start()
    {
        GuardianTrans = new List<Transform>();
        for (int i = 0; i < Guardians.Count; i++)
        {
            GuardianTrans.Add(Guardians[i].transform);
			if (!m_puzzleCompleteState.Value)
			{
				GuardiansUsed[i].Value = false;
			}
        }
        Guardians[0].SetGuardState(true);
        float y = 0;
        float angle = Disc.localRotation.eulerAngles.z;
        for (int i = 0; i < GuardianTrans.Count; i++)
        {
            //get the angle in radians
            float x = Mathf.Sin((Mathf.PI / 180) * angle) * xRadius;
            //calculate the position
            y = Mathf.Cos((Mathf.PI / 180) * angle) * yRadius;
            //set the position as offset from our center8
            GuardianTrans[i].localPosition = new Vector3(-x, y, GuardianTrans[i].localPosition.z);
            angle -= 72;
            if (angle >= 360)
                angle -= 360;
            if (angle <= 0)
                angle += 360;
        }

        if (m_puzzleEnableState)
            StateManager.Subscribe(m_puzzleEnableState, this);
		
		// A completed puzzle disables the colliders on this object and its children, and no staff
		// swapping starts.
		if (m_puzzleCompleteState.Value)
		{
			BroadcastMessage("DisableColliders", SendMessageOptions.DontRequireReceiver);
		}
        else
        {
            StartCoroutine("StaffSwap");
        }
		
        
        
        base.Start();
        
    }

    /// <summary>
    /// Starts the staff at 3, then every 7 seconds picks a new staff among the unused guardians
    /// until the completion state is true. With more than two unused, it picks randomly, excluding
    /// the current staff. With exactly two, it takes the one that is not the current staff. With
    /// one left, it sets that one and ends, since there is nothing further to change.
    /// </summary>
    IEnumerator StaffSwap()
    {
        BossStaff.Value = 3;
        List<int> RandomList = new List<int>();
        while(!m_puzzleCompleteState.Value)
        {
            yield return new WaitForSeconds(7);
            RandomList.Clear();
            for(int i=0; i < GuardiansUsed.Count; i++)
            {
                if (!GuardiansUsed[i].Value)
                {
                    RandomList.Add(i);
                }
            }
            if (RandomList.Count > 2)
            {
                // Removes the current staff index from the candidates, so a random pick always
                // changes the staff colour.
                for (int i = 0; i < RandomList.Count; i++)
                {
                    if (RandomList[i] == BossStaff.Value)
                    {
                        RandomList.RemoveAt(i);
                    }
                }
                // Random.Range with int arguments excludes the maximum, so the index stays within
                // RandomList.
                int newColour = Random.Range(0, RandomList.Count);
                newColour = Mathf.Clamp(newColour, 0, 4);
               
                Appearance.CrossfadeTime = 0.2f;
                BossStaff.Value = RandomList[newColour];
            }
            else
            {
                if (RandomList.Count > 1)
                {
                    if (RandomList[0] == BossStaff.Value)
                    {
                        BossStaff.Value = RandomList[1];
                    }
                    else
                    {
                        BossStaff.Value = RandomList[0];
                    }
                }
                else
                {
                    if(RandomList.Count > 0)
                    {
                        BossStaff.Value = RandomList[0];
                        yield break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Matches the Subscribe in Start.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_puzzleEnableState)
            StateManager.Unsubscribe(m_puzzleEnableState, this);
		
		base.OnDestroy();
    }


    /// <summary>
    /// Returns at the first unused guardian. Once every guardian is used, it disables colliders on
    /// this object and its children through BroadcastMessage and runs the completion coroutine.
    /// </summary>
    public void CheckComplete()
    {
        for (int i = 0; i < GuardiansUsed.Count; i++)
        {
            if (!GuardiansUsed[i].Value)
                return;
        }
        BroadcastMessage("DisableColliders", SendMessageOptions.DontRequireReceiver);
        StartCoroutine(OnCompleted());
    }

    // Cast to bool to be false if the state was never set
    private bool IsEnabled()
    {
        // Active only while the enable state, if one is assigned, is true and the completion state
        // is false.
        if (m_puzzleEnableState)
            return m_puzzleEnableState.Value && !m_puzzleCompleteState.Value;
        else
            return !m_puzzleCompleteState.Value;
    }

    public override bool CanBeActive
    {
        get { return IsEnabled(); }
    }

    /// <summary>
    /// Only ever switches the puzzle on here, and never deactivates it.
    /// </summary>
    public void OnStateChange()
    {
        if (CanBeActive)
            Active = true;
    }

    public void HotspotPressed(int hotspotID)
    {
        if (!IsEnabled())
            return;
    }
}
