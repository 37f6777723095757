/*
 * Runs a hidden-object scene. It chooses which objects the player must find, fills the on-screen
 * label list, and handles each find. Start takes every required object, then adds seeded, shuffled
 * optional objects until each label slot has a distinct name, restores saved finds, and destroys
 * or strips the colliders of unchosen optionals. Finds arrive through the static GetObject, which
 * plays the pickup, strikes out the label, saves progress and flies the item off unless an
 * on-found handler runs instead. TryFinishScene runs the closing queues once every chosen object
 * is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Activity/Hidden Object Scene/Hidden Object Scene")]
public class HiddenObjectScene : MonoBehaviour, IHintUser {
    protected const float FlyAwayTime = 2.0f;
    protected const float StrikeoutTime = 0.5f;
    protected const float kOverlapRejectionThreshold = 16;

    /// <summary>
    /// Registered scene reached by the static methods; most of them log an error and return when it
    /// is null.
    /// </summary>
    protected static HiddenObjectScene m_instance;

    public HiddenObjectLabelList m_normalLabelList;
    public HiddenObjectLabelList m_smallScreenLabelList;
    protected HiddenObjectLabelList m_currentLabelList;
    public HOListTouchScroller m_smallScreenBacking;
    public Sprite m_normalBacking;

    public HiddenObject[] m_requiredObjects;
    public HiddenObject[] m_optionalObjects;
    public GameObject m_hintPrefab;
    public Animation m_hidingAnimation;
    public AudioClip[] m_hoFindingSounds;
    public StateBoolArray m_objectsFoundVar;
    public ActionQueue m_fanfareActionQueue;
    public ActionQueue m_actionQueue;

    public AudioClip m_entrySFX;

    public bool m_isRedux;
    public bool m_isZoom;
    /// <summary>
    /// Incremented at the start of _GetObject and TryFinishScene and decremented when either runs
    /// to its end.
    /// </summary>
    public int m_canCloseZoom;

    /// <summary>
    /// Objects to find this session, in seeded shuffled order; position i here matches element i of
    /// the saved m_objectsFoundVar array.
    /// </summary>
    protected HiddenObject[] m_chosenObjects;
    /// <summary>
    /// m_objectsClicked counts finds that have started and decides when hints are dropped;
    /// m_objectsFound counts finds whose animation and handler are done and decides when the scene
    /// finishes.
    /// </summary>
    protected int m_objectsFound;
    protected int m_objectsClicked;

    /// <summary>
    /// Unity's object-to-bool conversion makes this true only while a live instance is registered.
    /// </summary>
    public static bool InHiddenObjectScene() {
        return m_instance;
    }

    public static void GiveHOHint() {
        Debug.Log("GIVE HO HINT");

        if (!m_instance) {
            Debug.LogError("GiveHOHint() called, but there is no HiddenObjectScene present and registered");
            return;
        }

        PinchZoom zoom = m_instance.GetComponent<PinchZoom>();
        // SetFound resets ChosenIndex to -1, so the first chosen object still at 0 or above is the
        // first one not yet found, and it gets the hint.
        for (int i = 0; i < m_instance.m_chosenObjects.Length; ++i) {
            if (m_instance.m_chosenObjects[i].ChosenIndex >= 0) {
                HintController.PlayHintSound();

                HiddenObject ho = m_instance.m_chosenObjects[i];
                // A locked object shows its own hint instead of a positional one.
                if (ho.Locked) {
                    ho.ShowLockedHint();
                    return;
                }

                Sprite ho_sprite = ho.GetComponent<Sprite>();
                MeshCollider ho_collider = ho.GetComponent<MeshCollider>();
                // The hint marker goes to the first vertex of the sprite's first collision
                // polygon, in world space; without polygon data it uses the object's position with
                // z set to -2800. Each hint creates a new target GameObject.
                if (ho_sprite != null && ho_collider != null && ho_sprite.m_collisionPolygons != null && ho_sprite.m_collisionPolygons.Length > 0) {
                    Vector2 point = ho_sprite.m_collisionPolygons[0].points[0];
                    Vector3 globalPoint = ho.transform.TransformPoint(new Vector3(point.x, point.y, 0));

                    GameObject target = new GameObject("HOHintTarget");
                    target.transform.position = globalPoint;
                    HintStep[] ss = new HintStep[] { new HintStep() };
                    ss[0].m_hintPositions = new Transform[] { target.transform };
                    HintDisplay.PlayHintSteps(ss, HintUsageMode.CONSUME);
                }
                else {
                    Vector3 hoPos = ho.transform.position;
                    hoPos.z = -2800;
                    GameObject target = new GameObject("HOHintTarget");
                    target.transform.position = hoPos;
                    HintStep[] ss = new HintStep[] { new HintStep() };
                    ss[0].m_hintPositions = new Transform[] { target.transform };
                    HintDisplay.PlayHintSteps(ss, HintUsageMode.CONSUME);
                }

                return;
            }
        }
    }

    public static void GetObject(HiddenObject ho) {
        if (!m_instance) {
            Debug.LogError("GetObject() called, but there is no HiddenObjectScene present and registered");
            return;
        }

        m_instance.StartCoroutine(m_instance._GetObject(ho));
    }

    public static void GetAllObjects() {
        if (!m_instance) {
            Debug.LogError("GetAllObjects() called, but there is no HiddenObjectScene present and registered");
            return;
        }

        m_instance._GetAllObjects();
        ItemParade.HOSceneNameToTriggerChartboost = Application.loadedLevelName;
    }

    public static Coroutine StandardItemFlydown(Transform tform) {
        if (!m_instance) {
            Debug.LogError("StandardItemFlydown called, but there is no HiddenObjectScene present and registered");
            return null;
        }

        return m_instance.StartCoroutine(m_instance.StandardItemFlydownCoroutine(tform));
    }

    public HintMode GetHintMode() {
        return HintMode.HINT;
    }

    public HintUsageMode OnHintRequest() {
        GiveHOHint();
        return HintUsageMode.CONSUME;
    }

    protected void Awake() {
        m_instance = this;
    }

    protected void Start() {
        // Registers this scene for hints and hides the inventory for as long as the scene runs.
        HintController.RegisteredHintUser = this;

        InventoryDisplay.TurnOff();

        // With a distinct small-screen list, only one list and its backing stay active, chosen by
        // DisplayMetrics.LargeScreen; otherwise the normal list is used.
        if (m_smallScreenLabelList != null && m_smallScreenLabelList != m_normalLabelList) {
            if (DisplayMetrics.LargeScreen) {
                m_currentLabelList = m_normalLabelList;
                m_smallScreenLabelList.gameObject.SetActiveRecursively(false);
                m_smallScreenBacking.gameObject.SetActiveRecursively(false);
            } else {
                m_currentLabelList = m_smallScreenLabelList;
                m_normalLabelList.gameObject.SetActiveRecursively(false);
                m_normalBacking.gameObject.SetActiveRecursively(false);
            }
        } else {
            m_currentLabelList = m_normalLabelList;
        }

        for (int i = 0; i < m_currentLabelList.Strikeouts.Length; ++i)
            m_currentLabelList.Strikeouts[i].renderer.enabled = false;

        // reset all hidden objects' state -- this shouldn't be necessary.. just to be safe
        for (int i = 0; i < m_requiredObjects.Length; ++i)
            m_requiredObjects[i].ChosenIndex = -1;
        for (int i = 0; i < m_optionalObjects.Length; ++i)
            m_optionalObjects[i].ChosenIndex = -1;

        // choose our hidden objects based on the current seed
        var labelsPresent = new HashSet<string>();
        // Required objects come first and take ChosenIndex 0..n-1; labelsPresent gathers their
        // distinct names so the optional fill can stop once every label slot is covered.
        var chosenObjectList = new List<HiddenObject>();

        for (int i = 0; i < m_requiredObjects.Length; ++i) {
            m_requiredObjects[i].ChosenIndex = chosenObjectList.Count;
            chosenObjectList.Add(m_requiredObjects[i]);
            labelsPresent.Add(m_requiredObjects[i].PrettyName);
        }

        int seed = StateManager.HOSeed();
        System.Random r = new System.Random(seed);
        // Fisher–Yates shuffle seeded from saved state, so the same seed reorders the optionals
        // the same way; r.Next() % i picks j in 0..i-1.
        for (int i = m_optionalObjects.Length; i > 1; --i) {
            int j = r.Next() % i;
            HiddenObject hold = m_optionalObjects[i - 1];
            m_optionalObjects[i - 1] = m_optionalObjects[j];
            m_optionalObjects[j] = hold;
        }
        List<HiddenObject> optionalsCopy = new List<HiddenObject>(m_optionalObjects);

        List<HiddenObject> filteredList = new List<HiddenObject>();

        // Regroups the shuffled optionals so objects sharing a PrettyName sit together, in order
        // of each name's first appearance: A1,B1,A2 becomes A1,A2,B1.
        foreach(HiddenObject ho in optionalsCopy) {
            HiddenObject aux = ho;
            if (filteredList.Exists(x => x == aux)) continue;

            List<HiddenObject> matchingLabels = optionalsCopy.FindAll(x => x.PrettyName == aux.PrettyName);
            foreach(var cHo in matchingLabels){
                filteredList.Add(cHo);
            }
        }

        // In redux mode the first name groups are removed and destroyed, counting one fewer group
        // than there are label slots. With 4 slots, every object of the first 3 names goes, and
        // the fourth group onward survives.
        if(m_isRedux) {
            int currentLabels = 0;
            int totalLabels = (m_currentLabelList.Labels.Length-1);
            string previousLabel = String.Empty;

            List<HiddenObject> discardedHos = new List<HiddenObject>();

            foreach(HiddenObject ho in filteredList){
                if(currentLabels < totalLabels || ho.PrettyName == previousLabel){
                    if(ho.PrettyName != previousLabel) {
                        previousLabel = ho.PrettyName;
                        currentLabels++;
                    }
                    discardedHos.Add(ho);
                }else {
                    continue;
                }
            }

            foreach(HiddenObject ho in discardedHos){
                Debug.Log("Destroying Object: " + ho.PrettyName);
                filteredList.Remove(ho);
                GameObject.Destroy(ho.gameObject);
            }
        }

        m_optionalObjects = filteredList.ToArray();

        // Reversing puts the last surviving groups first for the fill loop.
        if(m_isRedux) Array.Reverse(m_optionalObjects);

        List<HiddenObject> extrasList = new List<HiddenObject>();

        // Optionals are taken while there are fewer distinct names than slots. A name already
        // present still adds its object, so one label can cover several objects. With 3 slots,
        // required name R and optionals A1,A2,B1,B2: A1, A2 and B1 are taken, then the loop stops
        // and B2 is left out.
        for (int i = 0; i < m_optionalObjects.Length &&             // have we checked all optionals?  no? continue
            labelsPresent.Count < m_currentLabelList.Labels.Length; // have we filled all labels?  no? continue
            ++i) {

            m_optionalObjects[i].ChosenIndex = chosenObjectList.Count;
            chosenObjectList.Add(m_optionalObjects[i]);
            labelsPresent.Add(m_optionalObjects[i].PrettyName);
        }

        // go through the extras list see if we can use any of them to fill the remainder of the slots
        for (int i = 0; i < extrasList.Count && labelsPresent.Count < m_currentLabelList.Labels.Length; ++i) {
            Debug.Log("Using " + extrasList[i].name + " anyways");
            extrasList[i].ChosenIndex = chosenObjectList.Count;
            chosenObjectList.Add(extrasList[i]);
            labelsPresent.Add(extrasList[i].PrettyName);
        }

        m_chosenObjects = chosenObjectList.ToArray();

        r = new System.Random(seed);
        // A fresh generator with the same seed reproduces this order on reload, so the saved found
        // flags, indexed by position, map back to the same objects.
        for (int i = m_chosenObjects.Length; i > 1; --i) {
            int j = r.Next() % i;
            HiddenObject hold = m_chosenObjects[i - 1];
            m_chosenObjects[i - 1] = m_chosenObjects[j];
            m_chosenObjects[j] = hold;
        }

        //build the label-list
        int leftoverSlots = 0;
        // Each object joins the slot whose Name already equals its PrettyName, or otherwise slot
        // leftoverSlots, which then advances by one.
        for (int i = 0; i < m_chosenObjects.Length; ++i) {
            int slot = Array.FindIndex(m_currentLabelList.Labels, (HiddenObjectLabel label) => { return label.Name == m_chosenObjects[i].PrettyName; });
            //all the chosen objects must have distinct labels
            //if there isn't a existing slot with this label, find a slot which is still unused
            if (slot < 0)
                slot = leftoverSlots++;
            m_currentLabelList.Labels[slot].Add(m_chosenObjects[i].PrettyName, m_chosenObjects[i]);
        }

        // update game state
        if (m_objectsFoundVar.Value.Length == 0)
            m_objectsFoundVar.Value = new bool[m_chosenObjects.Length];
        // objectsFound[i] refers to m_chosenObjects[i]; an empty saved array means a fresh scene
        // and is replaced by one false flag per chosen object.
        bool[] objectsFound = m_objectsFoundVar.Value;

        // Unchosen optionals whose name is on a label are destroyed, so only chosen objects remain
        // under that label. The others keep their visuals and lose only their collider.
        for (int i = 0; i < m_optionalObjects.Length; ++i)
            if (Array.IndexOf(m_chosenObjects, m_optionalObjects[i]) < 0) {
                if (labelsPresent.Contains(m_optionalObjects[i].PrettyName))
                    Destroy(m_optionalObjects[i].gameObject);
                else
                    Destroy(m_optionalObjects[i].collider);
            }

        // Objects already found in saved state are struck out and hidden. Both counters are raised
        // so the TryFinishScene call below finishes at once when everything was found before.
        for (int i = 0; i < m_chosenObjects.Length; ++i)
            if (objectsFound[i] == true) {
                SetFound(m_chosenObjects[i]);
                m_chosenObjects[i].gameObject.active = false;
                m_chosenObjects[i].gameObject.SetActiveRecursively(false);
                ++m_objectsClicked;
                ++m_objectsFound;
            }

        for (int i = 0; i < m_currentLabelList.Labels.Length; i++)
            m_currentLabelList.Labels[i].UpdateName();

        StartCoroutine(TryFinishScene());

        if (m_entrySFX) {
            AudioManager.PlaySFX(m_entrySFX);
        }
    }

    protected void OnEnable() {
        // Re-registers on enable only if no other scene holds the static slot.
        if (m_instance == null)
            m_instance = this;
        HintController.RegisteredHintUser = this;

        InventoryDisplay.TurnOff();
    }

    /// <summary>
    /// Clears the registration and restores the inventory.
    /// </summary>
    protected void OnDisable() {
        Debug.Log("Disable HO");
        m_instance = null;
        HintController.RegisteredHintUser = null;
        InventoryDisplay.TurnOn();
    }

    protected void OnDestroy() {
        // Skips the cleanup when no instance is registered, for example after OnDisable already
        // ran, so the inventory is not turned on twice.
        if (m_instance != null) {
            Debug.Log("Destroy HO");
            m_instance = null;
            HintController.RegisteredHintUser = null;
            InventoryDisplay.TurnOn();
        }
    }

    protected IEnumerator _GetObject(HiddenObject ho) {
        m_canCloseZoom++;

        // check if we've found an appropriate object
        bool isValidObject = false;
        // A find outside the chosen set is logged and ignored.
        for (int i = 0; i < m_chosenObjects.Length; ++i)
            if (m_chosenObjects[i] == ho) {
                isValidObject = true;
                break;
            }
        if (!isValidObject) {
            Debug.LogWarning(ho.name + " is not in the list of findable objects but was found somehow anyways");
            yield break;
        }

        ++m_objectsClicked;
        // When the final find starts, hints are unregistered, and a skip lockout is held until its
        // pickup animation ends.
        bool lastObject = m_objectsClicked == m_chosenObjects.Length;

        if (lastObject) {
            HintController.RegisteredHintUser = null;
            SkippableLockout.Add();
        }

        // An override clip replaces the scene's finding sounds; if the override clip is null,
        // nothing plays.
        if (HiddenObjectOnFound.CheckPickupSoundOverride(ho)) {
            AudioClip overrideSFX = HiddenObjectOnFound.GetPickupSoundOverride(ho);
            if (overrideSFX != null) {
                AudioManager.PlaySFX(overrideSFX, true, false);
            }
        }
        else {
            AudioManager.PlaySFX(m_hoFindingSounds, true);
        }

        // The object moves to the ignore layer and to local z -1000 (-300 in zoom scenes) before
        // its own animation plays.
        ho.gameObject.layer = Layer.GetIgnore(ho.gameObject);

        { Vector3 position = ho.transform.localPosition; position.z = -1000; ho.transform.localPosition = position; }
        if (m_isZoom) {
            Vector3 position = ho.transform.localPosition; position.z = -300; ho.transform.localPosition = position;
        }
        ho.animation.Play();

        // The coroutine resumes after the length of the object's animation clip.
        yield return new WaitForSeconds(ho.animation.clip.length);

        if (lastObject) {
            SkippableLockout.Subtract();
        }

        SetFound(ho);

        // If an on-found handler exists, it runs in place of the standard flydown. The found count
        // and the finish check happen before the flydown, so the scene can start finishing while
        // the item is still flying.
        bool interloped = false;
        if (HiddenObjectOnFound.Exists(ho)) {
            yield return HiddenObjectOnFound.OnFound(ho);
            interloped = true;
        }

        ++m_objectsFound;
        StartCoroutine(TryFinishScene());

        if (!interloped) {
            yield return StandardItemFlydown(ho.transform);
        }

        m_canCloseZoom--;
    }

    protected IEnumerator TryFinishScene() {
        m_canCloseZoom++;
        // Strikeouts and labels are hidden by the same index, so this expects at least as many
        // labels as strikeouts. A skip lockout covers the hiding animation and the fanfare queue,
        // which is awaited before the inventory, item parade and action queue start.
        if (m_objectsFound == m_chosenObjects.Length) {
            for (int i = 0; i < m_currentLabelList.Strikeouts.Length; ++i) {
                m_currentLabelList.Strikeouts[i].renderer.enabled = false;
                m_currentLabelList.Labels[i].renderer.enabled = false;
            }

            SkippableLockout.Add();
            m_hidingAnimation.Play();
            if (m_fanfareActionQueue != null) yield return m_fanfareActionQueue.StartActionQueue();
            InventoryDisplay.TurnOn();
            if (ItemParade.ItemParadeExists) ItemParade.StartItemParade();
            if (m_actionQueue) m_actionQueue.StartActionQueue();
            SkippableLockout.Subtract();

            ItemParade.HOSceneNameToTriggerChartboost = Application.loadedLevelName;
        }
        m_canCloseZoom--;
    }

    /// <summary>
    /// Expects a label whose Name equals the object's PrettyName. ChosenIndex -1 makes the hint
    /// search skip this object.
    /// </summary>
    protected void SetFound(HiddenObject ho) {
        // disable from the list of chosen objects
        ho.ChosenIndex = -1;

        // modify the label
        int slot = Array.FindIndex(m_currentLabelList.Labels, (HiddenObjectLabel l) => { return l.Name == ho.PrettyName; });
        // The strikeout animates only when UpdateName returns true after the object is removed
        // from its label.
        HiddenObjectLabel label = m_currentLabelList.Labels[slot];
        label.Remove();
        if (label.UpdateName()) {
            StartCoroutine(AnimateStrikeout(m_currentLabelList.Strikeouts[slot]));
        }

        // update the player data
        int idx = Array.IndexOf(m_chosenObjects, ho);
        // The profile is saved on every find, so progress survives a reload mid-scene.
        m_objectsFoundVar.Value[idx] = true;
        ProfileManager.CurrentProfile.Save();
    }

    public static void UpdateHiddenObjectLabel(HiddenObject ho) {
        // Does nothing when no label holds the object.
        int slot = Array.FindIndex(m_instance.m_currentLabelList.Labels, (HiddenObjectLabel l) => { return l.IsObjectInLabel(ho); });
        if (slot >= 0 && slot < m_instance.m_currentLabelList.Labels.Length) {
            HiddenObjectLabel label = m_instance.m_currentLabelList.Labels[slot];
            label.UpdateName();
        }
    }

    protected void _GetAllObjects() {
        // Objects already found are inactive, either hidden at Start or after their flydown, so
        // only outstanding ones get a find.
        for (int i = 0; i < m_chosenObjects.Length; ++i)
            if (m_chosenObjects[i].gameObject.active)
                StartCoroutine(_GetObject(m_chosenObjects[i]));
    }

    protected IEnumerator AnimateStrikeout(Sprite strikeout) {
        // notify the backing list every time we strikeout an item. at least try to keep that one in view.
        if (!DisplayMetrics.LargeScreen && m_smallScreenBacking) {
            // On small screens the list first scrolls to show the strikeout's parent label.
            yield return m_smallScreenBacking.ScrollToShow(strikeout.transform.parent.localPosition);
        }

        // reveal the strikeout sprite and then animate retracting the ending of the line's size
        strikeout.renderer.enabled = true;
        float endTime = Time.time + StrikeoutTime;
        while (Time.time < endTime) {
            // t runs from 1 to 0: a quarter second into the 0.5 s strike, t is 0.5 and the right
            // border is half retracted.
            float t = (endTime - Time.time) / StrikeoutTime;
            strikeout.m_rightBorder = t;
            strikeout.SyncWithAtlas();
            yield return 1;
        }
        // Set to 0 after the loop, because the last frame can exit with t still above 0.
        strikeout.m_rightBorder = 0;
        strikeout.SyncWithAtlas();
    }

    protected IEnumerator StandardItemFlydownCoroutine(Transform ho) {
        float startTime = Time.time;
        Vector3 startPosition = ho.localPosition;
        // Over FlyAwayTime (2 s) the item eases from its local position to (0,-800,-1000), or z
        // -300 in zoom scenes. It rotates toward 200 degrees about z if it started left of x 0 and
        // toward -200 otherwise, and is deactivated at the end.
        Vector3 endPosition = new Vector3(0, -800, -1000);
        if (m_isZoom) {
            endPosition.z = -300;
        }
        while (Time.time < startTime + FlyAwayTime) {
            bool leftSide = startPosition.x < 0;
            float t = Mathfx.Cerp01(0, 1, (Time.time - startTime) / FlyAwayTime);
            ho.localPosition = Vector3.Lerp(startPosition, endPosition, t);
            ho.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.forward * (leftSide ? 200 : -200), t);
            yield return 1;
        }
        ho.gameObject.active = false;
    }
}
