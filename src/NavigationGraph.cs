/*
 * Builds a directional map between the BoxColliders under this object, so that each one knows its
 * nearest neighbour to the right, left, top and bottom, and draws those links as gizmos. Start
 * collects the colliders. For each one, AllDirection classifies every collider by the slope of the
 * offset between them and keeps the closest per direction in the shared directions dictionary.
 * OnDrawGizmos reads that dictionary, so nothing is drawn until Start has filled the buttons
 * array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NavigationGraph : MonoBehaviour
{
    // Graph
    Dictionary<KeyValuePair<BoxCollider, EDirection>, BoxCollider> directions;
    /// <summary>
    /// E_STAY marks a zero offset. Every collider's offset to itself falls in it, so each button
    /// maps E_STAY to itself.
    /// </summary>
    private enum EDirection 
    {
        E_LEFT,
        E_RIGHT,
        E_TOP,
        E_BOT,
        E_STAY
    };

    /// <summary>
    /// Filled by Start. GetComponentsInChildren includes a collider on this object itself and skips
    /// inactive ones.
    /// </summary>
    private BoxCollider[] buttons; // Save buttons

    void Start () 
    {
        // Recreated on each call, so running Start again rebuilds the graph from the current
        // positions.
        directions = new Dictionary<KeyValuePair<BoxCollider, EDirection>, BoxCollider> ();

        buttons = GetComponentsInChildren<BoxCollider> ();

        foreach (BoxCollider b in buttons) 
        {
            float xCurrent = b.transform.position.x;
            float yCurrent = b.transform.position.y;
            AllDirection (xCurrent, yCurrent, b);
        }
        
    }

    /// <summary>
    /// Rebuilds the graph by running Start again.
    /// </summary>
    public void CreateXML(String filename)
    {
        Start();
    }

    public void LoadXML(String filename)
    { 
        
    }

    /// <summary>
    /// Compares name against each collider's ToString text and returns null if none match.
    /// </summary>
    BoxCollider getButton(String name) 
    {
        foreach (BoxCollider b in buttons)
        {
            if (b.ToString() == name)
                return b;
        }
        return null;
    }

    /// <summary>
    /// Any string that does not name a moving direction, including null, maps to E_STAY.
    /// </summary>
    EDirection GetEDirection (String name) 
    {
        if ("E_LEFT" == name) 
            return EDirection.E_LEFT;
        else if ("E_RIGHT" == name)
            return EDirection.E_RIGHT;
        else if ("E_TOP" == name)
            return EDirection.E_TOP;
        else if ("E_BOT" == name)
            return EDirection.E_BOT;
        else
            return EDirection.E_STAY;
    }

    /// <summary>
    /// Colours: red for right, green for left, blue for top and cyan for bottom.
    /// </summary>
    void OnDrawGizmos ()
    {
        if (this.buttons == null) return; /// IF EMPTY

        foreach (BoxCollider b in this.buttons) {
            EDirection direction = EDirection.E_RIGHT;
            KeyValuePair<BoxCollider, EDirection> key = new KeyValuePair<BoxCollider, EDirection> (b, direction);

            if (directions.ContainsKey (key))
            {
                Gizmos.color = Color.red;
                // Right and top links are offset by 0.015 on each axis. A right link and the
                // opposite left link join the same two positions, so the offset draws them as
                // separate lines.
                Gizmos.DrawLine (TranslatePositionRight(b) + new Vector3 (0.015f, 0.015f, 0.015f),
                                 TranslatePositionLeft(directions[key]) + new Vector3(0.015f, 0.015f, 0.015f));
            }

            direction = EDirection.E_LEFT;
            key = new KeyValuePair<BoxCollider, EDirection>(b, direction);
            if (directions.ContainsKey(key))
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(TranslatePositionLeft(b),
                                TranslatePositionRight(directions[key]));
            }

            direction = EDirection.E_TOP;
            key = new KeyValuePair<BoxCollider, EDirection>(b, direction);
            if (directions.ContainsKey(key))
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(TranslatePositionTop(b) + new Vector3(0.015f, 0.015f, 0.015f),
                                TranslatePositionBot(directions[key]) + new Vector3(0.015f, 0.015f, 0.015f));
            }

            direction = EDirection.E_BOT;
            key = new KeyValuePair<BoxCollider, EDirection>(b, direction);
            if (directions.ContainsKey(key))
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(TranslatePositionBot(b),
                                TranslatePositionTop(directions[key]));
            }
        }
    }

    /// <summary>
    /// Returns the collider's world position; both branches leave it as read.
    /// </summary>
    Vector3 TranslatePositionRight(BoxCollider button)
    {
        Vector3 vect = button.transform.position;
        if (button.size.x >= 1000f && button.size.y >= 1000f)
        {
            // Continue
        }
        else
            vect.Set(vect.x, vect.y, vect.z);
        return vect;
    }

    Vector3 TranslatePositionLeft(BoxCollider button)
    {
        Vector3 vect = button.transform.position;
        if (button.size.x >= 1000f && button.size.y >= 1000f)
        {
            // Continue
        }
        else
            vect.Set(vect.x, vect.y, vect.z);
        return vect;
    }

    Vector3 TranslatePositionTop(BoxCollider button)
    {
        Vector3 vect = button.transform.position;
        if (button.size.x >= 1000f && button.size.y >= 1000f)
        {
            // Continue
        }
        else
            vect.Set(vect.x, vect.y, vect.z);
        return vect;
    }

    Vector3 TranslatePositionBot(BoxCollider button)
    {
        Vector3 vect = button.transform.position;
        if (button.size.x >= 1000f && button.size.y >= 1000f)
        {
            // Continue
        }
        else
            vect.Set(vect.x, vect.y, vect.z);
        return vect;
    }


    /// <summary>
    /// Distances per direction are local to one button, while results go into the shared map under
    /// the pair (buttonCurrent, direction). Only a strictly smaller distance replaces the stored
    /// neighbour, so on a tie the collider found first keeps the slot.
    /// </summary>
    void AllDirection(float xCurrent, float yCurrent, BoxCollider buttonCurrent)
    {
        Dictionary<EDirection, double> distances = new Dictionary<EDirection, double>(); /// FOR DISTANCE SHORTEST

        foreach (BoxCollider b in this.buttons)
        {
            float x = b.transform.position.x - xCurrent;
            float y = b.transform.position.y - yCurrent;

            double distance = Distance (x, y);

            // Example: from (0,0), a collider at (3,1) has slope 1/3 and goes right at a distance
            // of about 3.16, while one at (1,3) has slope 3 and goes top.
            EDirection direct = GetDirection (Slope (x, y), x, y);

            KeyValuePair<BoxCollider, EDirection> key = new KeyValuePair<BoxCollider, EDirection> (buttonCurrent, direct);

            if (distances.ContainsKey (direct)) 
            {
                if (distance < distances [direct]) 
                {
                    distances [direct] = distance;
                    directions [key] = b;
                }
            } 
            else 
            {
                directions.Add (key, b);
                distances.Add (direct, distance);
            }
        }
    }

    double Distance(float x, float y) 
    {
        float dist = x * x + y * y;
        return Mathf.Sqrt (dist);
    }

    double Slope(float x, float y) 
    {
        double slope = 0;
        if (x != 0) 
            slope = y / x;
        return slope;
    }

    /// <summary>
    /// Exact diagonals pass both slope tests, so the order of the checks decides: (2,2) and (2,-2)
    /// are right, (-2,2) is top and (-2,-2) is left. A zero x or zero y overrides the slope, which
    /// Slope reports as 0 when x is 0.
    /// </summary>
    EDirection GetDirection(double slope, float x, float y)
    {
        bool xOnY = slope <= 1 && slope >= -1;
        bool yOnX = slope >= 1 || slope <= -1;

        if (x == 0) // SIMULATE DIVISION /0
        {
            xOnY = false; yOnX = true;
        }
        else if (y == 0) // SIMULATE DIVISION /0
        {
            xOnY = true; yOnX = false;
        }

        if (x == 0 && y == 0) // No direction
        {
            return EDirection.E_STAY;
        }
        else if (x >= 0 && xOnY) // RIGHT
        {
            return EDirection.E_RIGHT;
        }
        else if (y >= 0 && yOnX) // TOP 
        {
            return EDirection.E_TOP;
        }
        else if (x <= 0 && xOnY) // LEFT
        {
            return EDirection.E_LEFT;
        }
        else if (y <= 0 && yOnX) // BOT
        {
            return EDirection.E_BOT;
        }

        return EDirection.E_STAY; // Default
    }

	void Update () 
    {
		
	}
}
