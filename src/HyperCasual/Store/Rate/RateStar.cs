namespace HyperCasual.Store.Rate{using UnityEngine;using UnityEngine.UI;using UnityEngine.Events;using UnityEngine.EventSystems;public class RateStar:MonoBehaviour,IPointerDownHandler,IPointerEnterHandler,IPointerUpHandler,IPointerExitHandler{[System.Serializable]public class RateStarEvent:UnityEvent<int>{ }[SerializeField] Image sprite;[SerializeField] RateStarEvent onPointerDown=new RateStarEvent();[SerializeField] RateStarEvent onPointerEnter=new RateStarEvent();[SerializeField] RateStarEvent onPointerExit=new RateStarEvent();[SerializeField] RateStarEvent onPointerUp=new RateStarEvent();[SerializeField] int index;Transform transform;bool isActive;//***************************************************
void Awake(){transform=base.transform;}public void Activate(Sprite sprite,Color color,bool animate=true){//Change the sprite
SetSprite(sprite,color);//If the star is already activated or if animate is disabled there is
//no need to animate and the boolean must be set to true
if((isActive==true)||(animate==false)){isActive=true;return;}//Start the animation
this.DoOnEveryUpdate(0.5f,delegate(float t){//Get the progress of the animation
float progress=t/0.5f;//Scale the object
transform.localScale=Vector3.one*(1f+(1.1f-1f)*(1f-progress)*(1f-progress));},delegate{//Ensure the star scale
transform.localScale=Vector3.one;});//Set the active state
isActive=true;}public void Deactivate(Sprite sprite,Color color){//Change the sprite
SetSprite(sprite,color);//Set the active state
isActive=false;}void SetSprite(Sprite sprite,Color color){//Change the sprite
this.sprite.sprite=sprite;this.sprite.color=color;}//***************************************************
public void OnPointerDown(PointerEventData eventData){onPointerDown.Invoke(index);}public void OnPointerEnter(PointerEventData eventData){onPointerEnter.Invoke(index);}public void OnPointerExit(PointerEventData eventData){onPointerExit.Invoke(index);}public void OnPointerUp(PointerEventData eventData){onPointerUp.Invoke(index);}}}
