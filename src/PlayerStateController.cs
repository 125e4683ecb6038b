/*
 * Owns the player's body and model. ChangeSkin puts a new model on the player and destroys the
 * old one. While matching, the player shows in a matching slot with gravity off; when CountDown
 * starts it goes back to its own place in the scene and stands at the centre with gravity on and a
 * fresh snowball. Its fixed-update step runs during Game, LosePlayer and Result, as the enemies'
 * steps do in GameRuleController.
 */
using UniRx;
using UnityEngine;

public class PlayerStateController : MonoBehaviour
{
    [SerializeField] BallHolderController player;

    Model model;
    Transform parent;

    void Start()
    {
        parent = player.transform.parent;
        var rigid = player.GetComponent<Rigidbody>();
        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            rigid.useGravity = false;
            rigid.velocity = Vector3.zero;
        });
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            // MatchingUI moved the player into a slot at scale 40.
            player.transform.SetParent(parent);
            player.initAttitude();
            rigid.useGravity = true;
            player.SetSnowBall();
        });
        Observable.Merge(StateManager.Game.OnFixedUpdate, StateManager.LosePlayer.OnFixedUpdate, StateManager.Result.OnFixedUpdate)
            .Subscribe(_ => player._FixedUpdate());
    }

    public void ChangeSkin(Model newModel)
    {
        if (model != null)
        {
            Destroy(model.gameObject);
        }
        model = newModel;
        model.RegisterController(player);
    }
}
