namespace HyperCasual.Store.Purchase{using System;using UnityEngine;using UnityEngine.UI;[RequireComponent(typeof(Button))]public class RestoreButton:MonoBehaviour,IPurchaseButton{public enum ActionOnNonSupported{None,DisableButtonInteractive,DeactivateGameObject,DestroyGameObject}Button _button;protected Button button{get{if(_button==null)_button=GetComponent<Button>();return _button;}}[SerializeField] protected ActionOnNonSupported actionOnNonSupported=ActionOnNonSupported.DeactivateGameObject;protected bool isAvailableBySupported;protected bool isAvailableByRestoring=true;protected bool isAvailableByManager=true;//***************************************************
protected void Awake(){//Check if restoration is available (not available by default)
isAvailableBySupported=PurchaseManager.IsPlatformToRestore();if(isAvailableBySupported==true){//Register the button
SettingsObject<PurchaseManager>.Instance.AddButton(this);//Update the interactive state
UpdateAvailable();}else{switch(actionOnNonSupported){case ActionOnNonSupported.DisableButtonInteractive:button.interactable=false;break;case ActionOnNonSupported.DeactivateGameObject:gameObject.SetActive(false);break;case ActionOnNonSupported.DestroyGameObject:Destroy(gameObject);break;}}}protected void Start(){//Register for the press event
button.onClick.AddListener(delegate{//Now the button is deactivated for restoring
isAvailableByRestoring=false;//Update the interactive state
UpdateAvailable();//Try to restore the purchases
SettingsObject<PurchaseManager>.Instance.RestorePurchases(delegate{//Now the button is activated for restoring
isAvailableByRestoring=true;//Update the interactive state
UpdateAvailable();},delegate(PurchaseManager.Error err){//Now the button is activated for restoring
isAvailableByRestoring=true;//Update the interactive state
UpdateAvailable();});});}protected void OnDestroy(){//Has the restoration available?
if(isAvailableBySupported==true){//Unregister the button
SettingsObject<PurchaseManager>.Instance.RemoveButton(this);}}protected void UpdateAvailable(){button.interactable=isAvailableBySupported&&isAvailableByRestoring&&isAvailableByManager;}//***************************************************
public void UpdateButton(){}public void EnableButton(bool enable){//Update the manager restriction
isAvailableByManager=enable;UpdateAvailable();}}}
