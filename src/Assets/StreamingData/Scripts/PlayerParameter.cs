using UnityEngine;

public class PlayerParameter : MonoBehaviour {

    

    public int addedHP = 0;
    public int boneValue = 0;
    public int freshValue = 0;
    public int rottenValue = 0;
    public int princessValue = 0;
    public int sturdy = 0;

    /// <summary>
    /// Sets addedHP and returns the change: going from 3 to 5 returns 2, from 5 to 3 returns -2.
    /// </summary>
    public int changeHP(int newHp)
    {
        int value = newHp - addedHP;
        addedHP = newHp;
        return value;
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
