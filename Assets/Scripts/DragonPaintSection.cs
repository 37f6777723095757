using UnityEngine;

/// <summary>
/// One paintable region; a tap paints it and its Connections with the brush colour. Its coloured
/// scale sprite is drawn only while CurrentColor is non-zero.
/// </summary>
public class DragonPaintSection : MonoBehaviour
{

    //The current color of the section.
    // 0 for no color
    [HideInInspector]
    public int CurrentColor;

    //List of sections that will change to the current color when applied to a section.
    public DragonPaintSection[] Connections;
    public Sprite ScaleSection;
    //The parent controller
    public DragonPaintController Controller;

    // Use this for initialization
    void Start()
    {
        // Every section starts unpainted on load, so the painting does not persist across scenes.
        CurrentColor = 0;
    }

    void OnInputDown()
    {
        if (!Controller.Active)
        {
            return;
        }
        CurrentColor = Controller.BrushColor;
        foreach (DragonPaintSection section in Connections)
        {
            section.CurrentColor = Controller.BrushColor;
        }
        if (Controller.CompleteMiniGame())
        {
            Controller.FireCompleteAction();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Visibility is polled every frame, so setting CurrentColor from anywhere updates the
        // sprite.
        if (CurrentColor == 0)
        {
            //hide the coloured scales
            ScaleSection.renderer.enabled = false;
        }
        else
        {
            ScaleSection.renderer.enabled = true;
        }
    }
}
