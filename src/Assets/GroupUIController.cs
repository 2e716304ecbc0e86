/*
 * Shows four percentages, each as a fill Text with an outline Text that mirrors it; zero is shown
 * as a dash placeholder, and the princess row is hidden altogether at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupUIController : MonoBehaviour
{

    int boneValue = 100;
    int freshValue = 0;
    int rottenValue = 0;
    int princessValue = 0;

    public Text boneText;
    public Text boneOutline;

    public Text freshText;
    public Text freshOutline;

    public Text rottenText;
    public Text rottenOutline;

    public Text princessText;
    public Text princessOutline;

    public GameObject princessAll;

    /// <summary>
    /// Example: bone 45 shows "45%", bone 0 shows "-   ". Each outline is copied from its fill
    /// after the fill is set, so the pair always matches.
    /// </summary>
    public void updateValues(int bone, int fresh, int rotten, int princess, bool instant = false)
    {
        if (bone == 0)
        {
            boneText.text = "-   ";

        }
        else
        {

            boneText.text = bone + "%";
        }

       boneOutline.text = boneText.text;

        if (fresh == 0)
        {
            freshText.text = "-   ";

        }
        else
        {

            freshText.text = fresh + "%";
        }

        freshOutline.text = freshText.text;

        if (rotten == 0)
        {
            rottenText.text = "-   ";

        }
        else
        {

            rottenText.text = rotten + "%";
        }

        rottenOutline.text = rottenText.text;

        // When hidden, the princess texts keep the last nonzero value until a nonzero update
        // replaces it.
        if (princess == 0)
        {
            princessAll.SetActive(false);
        }
        else
        {
            princessAll.SetActive(true);
            princessText.text = princess + "%";
            princessOutline.text = princessText.text;
        }

    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
