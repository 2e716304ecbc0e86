/*
 * Drives a row of up to ten life slots built from child objects. Awake finds each slot's three
 * parts by child name. SetMaxHp shows as many slots as the maximum. Increase and Decrease change
 * DisplayedLife and switch each slot's life part on or off. Decrease reports when life has run
 * out.
 */
using System.Collections.Generic;
using UnityEngine;

public class LifeBarController : MonoBehaviour {
    
    /// <summary>
    /// The three child objects that make up one slot; each must be found in Awake, or the methods
    /// below fail on a missing part.
    /// </summary>
    class HpContainer {
        public GameObject BackgroundObject;
        public GameObject WhiteOutlineObject;
        public GameObject LifeObject;
    }

    int MaxLife;
    int DisplayedLife;
    int DisplayedContainer;

    List<HpContainer> hpContainers = new List<HpContainer>();
	// Use this for initialization
    void Awake () {
        MaxLife = 10;
        DisplayedLife = 0;
        DisplayedContainer = 0;

        // All MaxLife slots exist before the scan, so any index below 10 can be filled in any
        // order.
        for (int i=0; i<MaxLife; i++)
        {
            hpContainers.Add( new HpContainer() );
        }

        
        Transform[] AllChilds = this.GetComponentsInChildren<Transform>();
        foreach ( Transform t in AllChilds ) {
            GameObject obj = t.gameObject;
            if (obj != this.gameObject)
            {
                // A child named "h_3" splits into "h" and "3" and becomes slot 3's life part; "w"
                // is the outline and "c" the background. Other prefixes and indices of 10 or more
                // are ignored, and a later duplicate name overwrites an earlier one.
                string[] split = obj.name.Split('_');

                int containerId;

                if ( split.Length == 2 &&
                     int.TryParse(split[1], out containerId) &&
                     containerId < MaxLife)
                { 
                    if (split[0] == "w")
                    {
                        hpContainers[containerId].WhiteOutlineObject = obj;
                    }
                    if (split[0] == "c")
                    {
                        hpContainers[containerId].BackgroundObject = obj;
                    }
                    if (split[0] == "h")
                    {
                        hpContainers[containerId].LifeObject = obj;
                    }
                }    
            }
        }
	}
    
    /// <summary>
    /// Example: max 3 with DisplayedLife 2 shows the backgrounds and outlines of slots 0 to 2,
    /// lights slots 0 and 1 and hides slot 2. The second check sets each life part from current
    /// life, whatever the first check did.
    /// </summary>
    public void SetMaxHp(int max)
    {
        for (int i = 0; i < hpContainers.Count; i++)
        {
            if( i < max )
            {
                hpContainers[i].BackgroundObject.SetActive(true);
                hpContainers[i].WhiteOutlineObject.SetActive(true);
                hpContainers[i].LifeObject.SetActive(true);
            }
            else
            {
                hpContainers[i].BackgroundObject.SetActive(false);
                hpContainers[i].WhiteOutlineObject.SetActive(false);
                hpContainers[i].LifeObject.SetActive(false);
            }

            if (i < DisplayedLife)
            {
                hpContainers[i].LifeObject.SetActive(true);
            }
            else
            {
                hpContainers[i].LifeObject.SetActive(false);
            }

        }
        DisplayedContainer = max;
    }

    /// <summary>
    /// Returns at once when life already equals the shown slot count; otherwise it lights one slot
    /// per point and stops at MaxLife. Example: life 2 with heal 2 lights slots 2 and 3, leaving
    /// life 4.
    /// </summary>
    public void Increase(int heal)
    {
        if (DisplayedLife >= DisplayedContainer)
        {
            return;
        }

        for( int i=1; i<=heal; ++i )
        { 
            hpContainers[DisplayedLife].LifeObject.SetActive(true);

            DisplayedLife++;
            
            if( DisplayedLife >= MaxLife )
            {
                break;
            }
               
        }

        
    }

    public int GetDisplayedHp()
    {
        
        return DisplayedLife;
    }

    /// <summary>
    /// Example: 5 slots, life 4, damage 1 gives life 3 and hides slot 3. It returns true once life
    /// is zero or below.
    /// </summary>
    public bool Decrease(int dmg)
    {
        DisplayedLife -= dmg;

        for (int i = 0; i < DisplayedContainer; i++)
        {
            if (i >= DisplayedLife)
            {
                hpContainers[i].LifeObject.SetActive(false);
            }
        }


        if (DisplayedLife <= 0)
        {
            return true;
        }

        return false;
    }

    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
