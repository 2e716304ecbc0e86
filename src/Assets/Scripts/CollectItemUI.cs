/*
 * Keeps a list of nearby interactable objects and shows one prompt image over the first of them.
 * Other scripts register and unregister objects through AddRangeObject and RemoveRangeObject, and
 * the image stays visible while the list is non-empty. Each frame, Update drops destroyed entries
 * and collectables that have moved out of range, then moves the prompt so it follows the first
 * entry on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectItemUI : MonoBehaviour
{
    public Image img;
    public GameObject player;
    public RectTransform CanvasRect;
    private RectTransform thisTrans;
    private List<GameObject> rangeObjects = new List<GameObject>();

    public void AddRangeObject(GameObject addObject)
    {
        for(int i = 0; i < this.rangeObjects.Count;i++)
        {
            if(this.rangeObjects[i] == addObject)
            {
                return;
            }
        }
        // Duplicates are rejected above, so an object is listed at most once and a single remove
        // call clears it.
        this.rangeObjects.Add(addObject);
        this.img.enabled = true;
    }

    public void RemoveRangeObject(GameObject removeObject)
    {
        for(int i = 0; i < this.rangeObjects.Count;i++)
        {
            if(this.rangeObjects[i] == removeObject)
            {
                this.rangeObjects.RemoveAt(i);
            }
        }
        if(this.rangeObjects.Count == 0)
        {
            this.img.enabled = false;
        }
        return;
    }

    // Start is called before the first frame update
    void Start()
    {
        thisTrans = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Returns the oldest registered object, which is the one the prompt hovers over, or null when
    /// nothing is in range.
    /// </summary>
    public GameObject GetUseableItem()
    {
        if(this.rangeObjects.Count > 0)
        {
            return this.rangeObjects[0];
        }
        return null;
    }

    // Update is called once per frame
    void Update()
    {
        for(int i = 0; i < this.rangeObjects.Count;i++)
        {
            if(this.rangeObjects[i] == null)
            {
                this.rangeObjects.RemoveAt(i);
                // Step back so the element that shifted into slot i is not skipped.
                --i;
                if(this.rangeObjects.Count == 0)
                {
                    this.img.enabled = false;
                }
            }
            else
            if(Vector3.Distance(this.player.transform.position, this.rangeObjects[i].transform.position) > 2.5)
            {
                // Only objects carrying a CollectableItem are dropped by distance, once they are
                // more than 2.5 units from the player. Door and dialog triggers stay listed until
                // their own trigger exit removes them.
                CollectableItem collItem = this.rangeObjects[i].GetComponent<CollectableItem>();
                if(collItem != null)
                {
                    this.rangeObjects.RemoveAt(i);
                    --i;
                    if(this.rangeObjects.Count == 0)
                    {
                        this.img.enabled = false;
                    }
                }
            }
        }

        if(this.rangeObjects.Count > 0)
        {
            GameObject item = this.rangeObjects[0];
            Vector3 worldPoint = item.transform.position + new Vector3(0,3,0);
            Vector2 screenPoint = Camera.main.WorldToScreenPoint(worldPoint);
            Vector2 localPoint;
            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(CanvasRect, screenPoint, null, out localPoint))
            {
                // The local point is measured from the canvas pivot, and adding half the canvas
                // size offsets it. For example, a 1920x1080 canvas and local point (100, -50) give
                // (1060, 490).
                thisTrans.anchoredPosition = (0.5f * this.CanvasRect.sizeDelta) + localPoint;
            }
        }
    }
}
