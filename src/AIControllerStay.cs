/*
 * Holds the enemy still by replacing the whole update, so no timer, shooting or ledge checks run.
 */
using UnityEngine;

public class AIControllerStay : AIControllerRandomWalk
{
    public override void Update()
    {
        input.Direction = Vector2.zero;
    }
}
