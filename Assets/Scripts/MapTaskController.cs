/*
 * Lists the tasks tied to one map room as a column of fading text. Start sorts the configured
 * tasks into incomplete-active and completed lists and lays them out once. The layout is a "to do"
 * label with one instantiated text per active task, then a "completed" label with its tasks, each
 * starting fully transparent and added to m_toAlpha. MapNodeButton then raises or lowers the alpha
 * of every collected object through AddToAlpha and RemoveToAlpha as its node is hovered or left.
 */
using System;
using System.Collections.Generic;

public class MapTaskController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Negative so each entry sits below the previous one in world y.
    /// </summary>
    private const int INC = -22;
    /// <summary>
    /// Larger step used after a section label.
    /// </summary>
    private const int INC_LARGE = -35;

    [UnityEngine.SerializeField]
    InventoryItemTabInfo[] m_tasks; //this would just be the information, name, effect, image, etc...

    [UnityEngine.SerializeField]
    private PixelCorrectSpriteText m_taskTextPrefab; //assigned in inspector

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_activeText; //assigned in inspector

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_completeText; //assigned in inspector

    // These are the active tasks for this room on the map.
    private List<InventoryItemTabInfo> m_activeTasks = new List<InventoryItemTabInfo>();
    //this is the completed tasks that occured at this location
    private List<InventoryItemTabInfo> m_completedTasks = new List<InventoryItemTabInfo>(); 
    //This contains all instantiated objects. Everything in this list will heat up when active and cool down when inactive.
    private List<UnityEngine.GameObject> m_toAlpha = new List<UnityEngine.GameObject>();

    private void Start ()
    {
        for (int i = 0; i < m_tasks.Length; i++)
        {
            // A complete task is listed as completed whether or not it is active; tasks that are
            // neither active nor complete are not shown.
            if (m_tasks[i].IsActive() && !m_tasks[i].IsComplete())
            {
                m_activeTasks.Add(m_tasks[i]);
            }
            else if (m_tasks[i].IsComplete())
            {
                m_completedTasks.Add(m_tasks[i]);
            }
        }


        RefreshTaskController();
    }
	
    // Checks the task list for active and completed tasks
    private void RefreshTaskController()
    {
        // Hide both views by default.
        this.m_activeText.renderer.enabled = false;
        // A label whose section is empty stays hidden and never joins m_toAlpha, so hovering never
        // shows it.
        this.m_completeText.renderer.enabled = false;

        // Layout cursor, starting at this object's world y. Example with two active tasks and one
        // completed task, starting at 0: the active label sits at 0 and the tasks at -35 and -57.
        // After the 10-unit gap the completed label sits at -89 and its task at -124.
        float ySpace = this.gameObject.transform.position.y;

        // Display active tasks.
        if (this.m_activeTasks.Count > 0)
        {
            // "To Do" label for linked task.
            this.m_activeText.transform.position = new UnityEngine.Vector3(this.gameObject.transform.position.x, ySpace, this.gameObject.transform.position.z);
            ySpace += INC_LARGE;
            this.m_activeText.renderer.enabled = true;
            UnityEngine.Color c = this.m_activeText.renderer.material.color;
            c.a = 0;
            this.m_activeText.renderer.material.color = c;
            this.m_toAlpha.Add(this.m_activeText);

            // Instantiate task name entries.
            foreach (InventoryItemTabInfo task in this.m_activeTasks)
            {
                PixelCorrectSpriteText textObject = UnityEngine.Object.Instantiate(this.m_taskTextPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as PixelCorrectSpriteText;
                // Parented to this object so the entries move and are destroyed with it.
                textObject.transform.parent = this.gameObject.transform;
                textObject.transform.position = new UnityEngine.Vector3(this.gameObject.transform.position.x, ySpace, this.gameObject.transform.position.z);
                textObject.Text = LocalText.Get(task.m_name);
                ySpace += INC;
                c = textObject.renderer.material.color;
                c.a = 0;
                textObject.renderer.material.color = c;
                this.m_toAlpha.Add(textObject.gameObject);
            }
        }

        // Display completed tasks.
        if (this.m_completedTasks.Count > 0)
        {
            // The extra gap is only added when both sections appear.
            if (this.m_activeTasks.Count > 0)
                ySpace -= 10;

            // "Task Completed" label for linked taks.
            this.m_completeText.transform.position = new UnityEngine.Vector3(this.gameObject.transform.position.x, ySpace, this.gameObject.transform.position.z);
            ySpace += INC_LARGE;
            this.m_completeText.renderer.enabled = true;
            UnityEngine.Color c = this.m_completeText.renderer.material.color;
            c.a = 0;
            this.m_completeText.renderer.material.color = c;
            this.m_toAlpha.Add(this.m_completeText);

            // Instantiate entries.
            foreach (InventoryItemTabInfo task in this.m_completedTasks)
            {
                PixelCorrectSpriteText textObject = UnityEngine.Object.Instantiate(this.m_taskTextPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as PixelCorrectSpriteText;
                textObject.transform.parent = this.gameObject.transform;
                textObject.transform.position = new UnityEngine.Vector3(this.gameObject.transform.position.x, ySpace, this.gameObject.transform.position.z);
                textObject.Text = LocalText.Get(task.m_name);
                ySpace += INC;
                c = textObject.renderer.material.color;
                c.a = 0;
                textObject.renderer.material.color = c;
                this.m_toAlpha.Add(textObject.gameObject);
            }
        }
    }

    private void Update ()
    {
    }

    public void AddToAlpha (float a)
    {
        foreach (UnityEngine.GameObject go in this.m_toAlpha)
        {
            UnityEngine.Color c = go.renderer.material.color;
            // Clamped to [0, 1]; MapNodeButton passes speed times deltaTime each frame.
            c.a = UnityEngine.Mathf.Min(1, c.a + a);
            go.renderer.material.color = c;
        }
    }

    public void RemoveToAlpha (float a)
    {
        foreach (UnityEngine.GameObject go in this.m_toAlpha)
        {
            UnityEngine.Color c = go.renderer.material.color;
            c.a = UnityEngine.Mathf.Max(0, c.a - a);
            go.renderer.material.color = c;
        }
    }
}
