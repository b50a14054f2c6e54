/*
 * Shows, colors and animates a slipstream marker on this object. StartItem sets visibility from
 * the tutorial step or turbo state, picks the clip for the game direction and snaps the animation
 * to its first frame. GetItem plays that clip and starts a coroutine that snaps it back after one
 * second. StartItem must run before GetItem, because GetItem uses the clip name that StartItem
 * sets.
 */
using UnityEngine;
using System.Collections;

public class ItemSlipsteam : MonoBehaviour {

	public Color enabledColor;
	public Color disabledColor;
	GameObject obj;
	Animation anim;
	string animName;
	Material mat;
	Coroutine delayRewindItemSlipsteam;

	void OnEnable () {
		obj							= gameObject;
		anim						= obj.GetComponent<Animation>();
		// sharedMaterial is used, so UpdateMaterial recolors every renderer sharing this material,
		// not just this one.
		mat							= obj.GetComponent<Renderer>().sharedMaterial;
	}




	public void EnableObj () {
		obj.SetActive(true);
	}


	public void DisableObj () {
		obj.SetActive(false);
	}

	public void StartItem () {
	    if(GameplayData.TutorialActive){
	        if(GameplayData.TutorialStep == Tutorial.TutorialStep.Right || GameplayData.TutorialStep == Tutorial.TutorialStep.SlipStream1){
	            obj.SetActive(true);
	            UpdateMaterial(true);
	        } else {
	            obj.SetActive(false);
	        }
	    } else {
	        if(GameplayData.IsTurboEnabled)
	            obj.SetActive(false);
	        else
	        {
	            obj.SetActive(true);
	            UpdateMaterial(true);
	        }
	    }

		if(GameplayData.Direction == GameDirection.Forward)
			animName				= "ItemSlipsteam_GameDirectionFW";
		else if(GameplayData.Direction == GameDirection.Backward)
			animName				= "ItemSlipsteam_GameDirectionBW";
		else if(GameplayData.Direction == GameDirection.Static)
			animName				= "ItemSlipsteam_GameDirectionFW";

		resetItemSlipsteamAnim();


	}

	public void GetItem () {
    	if(!GameplayData.IsTurboEnabled)
    	{
            anim.Rewind(animName);
            anim.Play(animName);
			UpdateMaterial(true);
			delayRewindItemSlipsteam = StartCoroutine(delayrewindItemSlipsteam());
    	}
	}
	public void UpdateItem () {
		if (transform.rotation != Quaternion.identity) {
			transform.rotation		= Quaternion.identity;
		}
	}

	public void UpdateMaterial (bool enabled) {
		if(enabled)
			mat.color				= enabledColor;
		else
			mat.color				= disabledColor;
	}

	/// <summary>
	/// Rewind, play, sample, then stop poses the object at the clip's first frame without leaving
	/// it playing; a pending delayed reset is cancelled first so it cannot fire later.
	/// </summary>
	void resetItemSlipsteamAnim () {
		if(delayRewindItemSlipsteam != null){
			StopCoroutine(delayRewindItemSlipsteam);
			delayRewindItemSlipsteam	= null;
		}
			
		anim.Rewind(animName);
		anim.Play(animName);
		anim.Sample();
		anim.Stop(animName);
	}

	IEnumerator delayrewindItemSlipsteam () {
		float time				= Time.time;
		while( (Time.time - time) < 1f) {
			yield return 0;
		}

		resetItemSlipsteamAnim();
	}
}
