/*
 * Makes a findable scene object whose input can be gated by a StateBool. While that variable is
 * false, the object moves to an ignore layer, its renderer and collider are turned off. Once the
 * variable turns true, the object is shown again and its scene label is refreshed. Releasing input
 * on it passes it to HiddenObjectScene.GetObject unless a combo part is held. ShowLockedHint plays
 * a hint pointing at the object itself or at its combo puzzle's two positions.
 */
using UnityEngine;

[RequireComponent(typeof(Sprite))]
[RequireComponent(typeof(Animation))]
[AddComponentMenu("Activity/Hidden Object Scene/Hidden Object")]
public class HiddenObject : MonoBehaviour, IStateListener
{
    public string m_name;
    public StateBool m_disableInputUntilTrue;
    public HiddenObjectComboPuzzle m_comboPuzzle;

    public string PrettyName
    {
        get
        {
            return m_name;
        }
    }

    public int ChosenIndex
    {
        get;
        set;
    }

    public bool Locked
    {
        get
        {
            // With no gating variable assigned, the object is never locked.
            if (m_disableInputUntilTrue)
            {
                return !m_disableInputUntilTrue.Value;
            }
            return false;
        }
    }

    void Start()
    {
        if (m_disableInputUntilTrue == null)
        {
            return;
        }

        // Subscribing first means later changes of the variable are reported to this listener; the
        // object starts hidden only if the variable is already false.
        StateManager.Subscribe(m_disableInputUntilTrue, this);
        if (!m_disableInputUntilTrue.Value)
        {
            DisableInput();
        }
    }

    void OnDestroy()
    {
        if (m_disableInputUntilTrue != null)
        {
            // Pairs with the subscription in Start, which only happens when a variable is
            // assigned.
            StateManager.Unsubscribe(m_disableInputUntilTrue, this);
        }
    }

    public void OnStateChange()
    {
        if (m_disableInputUntilTrue.Value)
        {
            EnableInput();
            HiddenObjectScene.UpdateHiddenObjectLabel(this);
        }
        else
        {
            DisableInput();
        }
    }

    public void ShowLockedHint()
    {
        if (m_comboPuzzle)
        {
            Debug.Log("Showing combo puzzle hint");
            var positions = m_comboPuzzle.GetHintPositions();
            // Two steps: the first points at the puzzle's first hint position, the second moves
            // smoothly to the second; GetHintPositions must return at least two.
            var steps = new HintStep[] { new HintStep(), new HintStep() };
            steps[0].m_hintPositions = new Transform[] { positions[0] };
            steps[1].m_hintPositions = new Transform[] { positions[1] };
            steps[1].m_hintTransition = HintTransition.Smooth;
            HintDisplay.PlayHintSteps(steps, HintUsageMode.CONSUME);
        }
        else
        {
            Debug.Log("No combo puzzle found, default hint");
            var steps = new HintStep[] { new HintStep() };
            steps[0].m_hintPositions = new Transform[] { transform };
            HintDisplay.PlayHintSteps(steps, HintUsageMode.CONSUME);
        }
    }

    public void OnInputUp(Vector2 position)
    {
        // While a combo part is held, a release here does not count as finding this object.
        if (!HiddenObjectComboPart.m_heldPart)
        {
            HiddenObjectScene.GetObject(this);
        }
    }

    void EnableInput()
    {
        gameObject.layer = Layer.GetDefault(gameObject);
        gameObject.renderer.enabled = true;
        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    void DisableInput()
    {
        gameObject.layer = Layer.GetIgnore(gameObject);
        gameObject.renderer.enabled = false;
        if (collider != null)
        {
            collider.enabled = false;
        }
    }
}
