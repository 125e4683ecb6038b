/*
 * Makes the attached BallHolderController shoot when the left mouse button is released, but only
 * during the game state's update stream.
 */
using UnityEngine;
using UniRx;

[RequireComponent(typeof(BallHolderController))]
public class ShootController : MonoBehaviour
{
    [SerializeField] BallHolderController player;
    void Start()
    {
        player = GetComponent<BallHolderController>();

        StateManager.Game.OnUpdate.Subscribe(_ =>
        {
            if (Input.GetMouseButtonUp(0))
            {
                player.Shoot();
            }
        });
    }
}
