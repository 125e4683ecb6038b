/*
 * Input source for an enemy that hands each frame to one of the AI controllers. The controller is
 * chosen at start and can be swapped through ChangeAI.
 */
using UnityEngine;

public class AIInputWrapper : ISnowBallInput
{
    int layerMask;
    AIControllerRandomWalk ai;
    BallHolderController character;

    public new Vector3 Direction
    {
        get { return base.Direction; }
        set { base.Direction = value; }
    }

    void Start()
    {
        character = GetComponent<BallHolderController>();
        // Ledge probes only hit colliders on the FieldCollider layer.
        layerMask = LayerMask.GetMask("FieldCollider");
        ChangeAI(AiType.Random);
    }

    void Update()
    {
        ai.Update();
    }

    public void ChangeAI(AiType type = AiType.Random)
    {
        if (type == AiType.Random)
        {
            // The integer maximum of Range is exclusive, hence the +1. This picks RandomWalk or
            // AttackPlayer with equal odds, and never picks Stay at random.
            type = (AiType)Random.Range((int)AiType.RandomWalk, (int)AiType.AttackPlayer + 1);
        }

        switch (type)
        {
            case AiType.RandomWalk:
                ai = new AIControllerRandomWalk();
                break;
            case AiType.AttackPlayer:
                ai = new AIControllerAttackPlayer();
                break;
            case AiType.Stay:
                ai = new AIControllerStay();
                break;
        }

        ai.Init(this, character, layerMask);
    }

    public enum AiType
    {
        Random = 0,
        Stay = 1,
        RandomWalk = 2,
        AttackPlayer = 3,
    }
}
