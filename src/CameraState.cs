/*
 * Switches the camera between a fixed title pose and a fixed game pose, and turns the follow rig
 * on or off as game states start. At Result, when kill-cam mode applies and the player's last
 * attacker is still alive, the rig follows that attacker until that attacker dies. Index guards
 * stop the same pose from being applied twice in a row.
 */
using HyperCasual;
using System;
using UniRx;
using UnityEngine;
public class CameraState : MonoBehaviour
{

    [SerializeField] BallHolderController Player;
    [SerializeField] Camera camera;
    [SerializeField] CameraRig cameraRig;
    [SerializeField] CameraSetting InTitleSetting;
    [SerializeField] CameraSetting InGameSetting;
    /// <summary>
    /// -1 before any pose, 1 for the game pose, 2 for the title pose.
    /// </summary>
    int index = -1;

    /// <summary>
    /// Kill-cam needs the setting to be on and a playerOrder of 2 or more.
    /// </summary>
    private bool isKillCamMode => SingletonMonoBehaviour<SettingManager>.Instance.EnableKillCameraResult &&
                                  SingletonMonoBehaviour<ScoreManager>.Instance.playerOrder >= 2;

    [System.Serializable]
    class CameraSetting
    {
        public Vector3 position;
        public Vector3 rotation;
        public float FieldOfView;
    }
    private void Awake()
    {
        ChangeTitleState();
    }

    // Start is called before the first frame update
    void Start()
    {
        cameraRig.enabled = false;
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            cameraRig.enabled = false;
            ChangeTitleState();
        });
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            cameraRig.enabled = true;
            cameraRig.ChangeTarget(Player.transform);
            ChangeGameState();
        });
        StateManager.Success.OnStart.Subscribe(_ =>
        {
            cameraRig.enabled = false;
        });
        StateManager.LosePlayer.OnStart.Subscribe(_ =>
        {
            cameraRig.enabled = false;
        });

        StateManager.Result.OnStart.Subscribe(_ =>
        {
            var killer = Player.lastBlowPlayer;
            if (isKillCamMode && killer != null)
            {
                if (killer.isDead) return;
                cameraRig.enabled = true;
                cameraRig.ChangeTarget(killer.transform);
                // A new handler is added at each Result that reaches this point; it turns the rig
                // off when the followed attacker dies.
                killer.OnDead += () =>
                {
                    cameraRig.enabled = false;
                };
            }
        });
    }

    public void ChangeGameState()
    {
        if (index == 1)
        {
            return;
        }

        index = 1;
        ChangeState(InGameSetting);
    }

    public void ChangeTitleState()
    {
        if (index == 2)
        {
            return;
        }

        index = 2;
        // The rig is turned off before the pose is set, or its Update would move the camera away
        // from the fixed title position again.
        cameraRig.enabled = false;
        ChangeState(InTitleSetting);
    }

    private void ChangeState(CameraSetting setting)
    {
        camera.transform.position = setting.position;
        camera.transform.rotation = Quaternion.Euler(setting.rotation);
        camera.fieldOfView = setting.FieldOfView;
    }
}
