/*
 * Keeps this object facing the input direction every frame of countdown and game, and resets it to
 * a 135-degree yaw when the title starts.
 */
using UniRx;
using UnityEngine;

public class InputDirector : MonoBehaviour
{
    [SerializeField] Transform target;
    [SerializeField] SwipeController input;

    private void Start()
    {
        // ゲーム開始時、角度を初期化する
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            transform.rotation = Quaternion.Euler(0, 135, 0);
        });

        // 移動時、入力方向を向く
        StateManager.CountDown.OnUpdate.Merge(StateManager.Game.OnUpdate).Subscribe(_ =>
        {
            transform.LookAt(transform.position + input.Direction);
        });
    }
}
