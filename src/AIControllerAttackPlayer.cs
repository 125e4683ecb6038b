/*
 * Enemy AI that wanders when it holds no ball and keeps its distance while its ball is small. Once
 * the ball is big enough, it charges the player and throws at them.
 */
using UnityEngine;

public class AIControllerAttackPlayer : AIControllerRandomWalk
{
    protected override void UpdateAiStatus()
    {
        if (character.heldBall == null)
        {
            base.UpdateAiStatus();
            return;
        }

        // The threshold is rolled fresh each time from 1.5 to 2.5, so a size of 2.5 or more always
        // counts as large and a size below 1.5 never does.
        bool isShootPlayer = character.heldBall.Size >= Random.Range(1.5f, 2.5f);
        //ボールが小さいなら
        if (!isShootPlayer)
        {
            UpdateIntervalTime = Random.Range(1f, 2.5f);

            //プレイヤーから離れる
            var vecFromPlayer = input.transform.position - GameRuleController.Instance.Player.transform.position;
            if (vecFromPlayer.magnitude < 3f)
            {
                input.Direction = vecFromPlayer + new Vector3(Random.Range(-0.3f, 0.3f), 0, Random.Range(-0.3f, 0.3f));
            }
            else
            {
                base.UpdateAiStatus();
            }
        }
        else
        {
            UpdateIntervalTime = Random.Range(0.1f, 0.7f);

            //プレイヤーに近づく
            var v = GameRuleController.Instance.Player.transform.position - input.transform.position;
            v.y = 0;
            v   = v.normalized;
            input.Direction = v;
        }
    }

    protected override void ThoughtShooting()
    {
        if (character == null || character.heldBall == null) return;

        bool isShootPlayer = character.heldBall.Size >= Random.Range(1.5f, 2.5f);
        if (!isShootPlayer) return;

        var vec = (GameRuleController.Instance.Player.transform.position - input.transform.position).normalized;
        // Fires only when facing within about 18 degrees of the player. This size roll is separate
        // from the one in UpdateAiStatus, so the enemy can chase without shooting on the same
        // tick.
        bool isLookingPlayer = Vector3.Dot(vec, input.transform.forward) > 0.95f;
        if (isLookingPlayer)
        {
            character.Shoot();
        }

        // This runs after UpdateAiStatus, so it replaces the short chase interval with 1 to 2.5
        // seconds.
        UpdateIntervalTime = Random.Range(1f, 2.5f);
    }
}
