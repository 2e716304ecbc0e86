/*
 * Runs one group of enemies as a single unit. Start switches off each enemy's own thinking. Every
 * 30th physics step, Work drops destroyed entries and finds the enemy nearest its target. If that
 * distance is under 10, the nearest enemy hunts and the rest follow; otherwise every enemy idles.
 * Nothing changes while GameSystem's gameActive is false.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupAi : MonoBehaviour
{
    public List<EnemyController> Ais;

    /// <summary>
    /// At a 0.02 s fixed step, 30 steps make about 0.6 s between decisions.
    /// </summary>
    int counter = 0;
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < Ais.Count; i++)
        {
            Ais[i].ThinkYouself = false;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        counter++;
        if (counter >= 30)
        {
            counter = 0;
            Work();
        }
    }
    void Work()
    {
        // Leading nulls are removed first so that Ais[0] can seed the search; destroyed Unity
        // objects compare equal to null.
        while (Ais.Count > 0 && Ais[0] == null)
        {
            Ais.RemoveAt(0);
        }

        if (Ais.Count == 0)
        {
            return;
        }

        if (GameSystem.Instance.gameActive == false)
        {
            return;
        }
        
        EnemyController closestAi = Ais[0];
        float dist = Ais[0].GetDistanceToTarget();

        for (int i = 1; i < Ais.Count; i++)
        {
            if (Ais[i] == null)
            {
                Ais.RemoveAt(i);
                // Stepping i back after RemoveAt keeps the next element, which shifted into slot
                // i, from being skipped.
                i--;
                continue;
            }
            float tDist = Ais[i].GetDistanceToTarget();
           
            if (tDist < dist)
            {
                dist = tDist;
                closestAi = Ais[i];
            }
        }

        for (int i = 0; i < Ais.Count; i++)
        {
            // Only the closest enemy's distance decides, so the group switches together: with
            // distances 12, 8 and 15, the second hunts and the others follow; if the closest is
            // 11, all idle.
            if( dist < 10)
            { 
                if (Ais[i] == closestAi)
                {
                     Ais[i].ChangeAction(AI_ACTION.AI_HUNTING);
                }
                else
                {
                    Ais[i].ChangeAction(AI_ACTION.AI_FOLLOW);
                }
            }
            else
            {
                Ais[i].ChangeAction(AI_ACTION.AI_IDDLE);
            }
        }
    }
}
