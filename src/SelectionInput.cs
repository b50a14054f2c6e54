/*
 * While the game is off, turns a touch that begins into a left or right selection event, based on
 * which half of the screen it began in.
 */
using UnityEngine;

public sealed class SelectionInput : MonoBehaviour {

	bool inputLeft;
	bool inputRight;

	// Update is called once per frame
	void Update ()
	{ 
		if (GameplayData.Offgame) {
			
			updateInput();

			onSelectionInput();

		}


	}

	void updateInput () {
		if(Input.touchCount > 0) {
			// Touches in the bottom-right corner are ignored; on a 1000x800 screen, that is x
			// above 750 with y below 200.
			if(!(Input.GetTouch(0).position.y < Screen.height*0.25f && Input.GetTouch(0).position.x > Screen.width*0.75f)) {
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					if(Input.GetTouch(0).position.x <= Screen.width/2) {
						inputLeft			= true;
						inputRight			= false;
					}
					else {
						inputLeft			= false;
						inputRight			= true;
					}
				}
				else {
					inputLeft				= false;
					inputRight				= false;
				}
			}
			else {
				inputLeft					= false;
				inputRight					= false;
			}
		}
		else {
			inputLeft						= false;
			inputRight						= false;
		}
	}

	void onSelectionInput () {
		if (inputLeft) {
			EventManager.OnSelectionInputKey(InputAction.Left);
		}
		else if (inputRight) {
			EventManager.OnSelectionInputKey(InputAction.Right);
		}
	}
}
