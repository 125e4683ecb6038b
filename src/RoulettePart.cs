/*
 * Draws one wedge of a roulette wheel from reward data: the base image fills the reward's
 * probability share of the circle, is rotated clockwise to its accumulated start, and the texts
 * and icon turn by half the wedge's angle.
 */
using UnityEngine;using UnityEngine.UI;public class RoulettePart:MonoBehaviour{[SerializeField] Image Base=null;[SerializeField] Text message=null;//本文中央寄せ
[SerializeField] Image icon=null;[SerializeField] Text subText=null;public void Set(RouletteUI.RewardData reward){float front=-reward.accumulationProb*360;//開始位置(時計回り)
float back=-(reward.accumulationProb+reward.probability)*360;//終点位置
// Half of the wedge's span, negative for clockwise; e.g. probability 0.25 gives back - front = -90
// and bump = -45 degrees.
float bump=(back-front)*.5f;//割合
Base.fillAmount=reward.probability;Base.transform.localRotation=Quaternion.Euler(0,0,-reward.accumulationProb*360);Base.color=reward.baseColor;icon.sprite=reward.icon;message.text=reward.text;subText.text=reward.subText;message.color=reward.textColor;subText.color=reward.textColor;icon.color=reward.textColor;message.transform.localRotation=Quaternion.Euler(0,0,bump);subText.transform.localRotation=Quaternion.Euler(0,0,bump);icon.transform.localRotation=Quaternion.Euler(0,0,bump);}}
