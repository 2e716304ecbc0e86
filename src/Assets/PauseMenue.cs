/*
 * Highlights one of two pause menu entries, continue (0) or quit (1), and greys the other;
 * selectionOutline and selectionFill point at the chosen entry's Text pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenue : MonoBehaviour
{
    public Text continueOutline;
    public Text continueFill;

    public Text quitOutline;
    public Text quitFill;

    public Text selectionOutline;
    public Text selectionFill;

    public int selection;

    public Color outlineColorDeselect = new Color32(34, 34, 34, 255);
    public Color fillColorDeselect = new Color32(94, 94, 94, 255);

    public Color outlineColorSelect = new Color32(255, 255, 255, 255);
    public Color fillColorSelect = new Color32(94, 94, 94, 255);

    /// <summary>
    /// With the default colors both fills are the same grey, so only the outline shows the choice.
    /// Any id other than 0 or 1 stores the number and recolors whichever pair was last selected.
    /// </summary>
    public void select(int id)
    {
        selection = id;
        if (id == 0)
        {
            selectionOutline = continueOutline;
            selectionFill = continueFill;

            quitOutline.color = outlineColorDeselect;
            quitFill.color = fillColorDeselect;
        }

        else if(id == 1)
        {
            selectionOutline = quitOutline;
            selectionFill = quitFill;

            continueOutline.color = outlineColorDeselect;
            continueFill.color = fillColorDeselect;
        }

        selectionOutline.color = outlineColorSelect;
        selectionFill.color = fillColorSelect;
    }

    void Start()
    {
        select(0);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
