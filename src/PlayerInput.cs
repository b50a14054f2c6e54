/*
 * Turns the first touch into lane input while play runs unpaused. A touch on the left half of the
 * screen requests Left and the right half requests Right, and the request is raised through
 * EventManager on every frame it holds. Tutorial states block one or both sides through blockLeft
 * and blockRight, which keep their values until the next state event.
 */
using UnityEngine;

public sealed class PlayerInput : MonoBehaviour
{
	private bool blockLeft = false;
	private bool blockRight = false;
	private bool inputLeft, inputRight;
	private float inputBeganT;
	private float deltaSensitive = 0;

	void OnEnable()
	{
		addListeners ();
	}

	void OnDisable()
	{
		removeListeners ();
	}

	private void addListeners()
	{
		EventManager.StartTutorialState += startTutorialStateHandler;
	}

	private void removeListeners()
	{
		EventManager.StartTutorialState -= startTutorialStateHandler;
	}

	private void startTutorialStateHandler(object sender, StartTutorialStateEventArgs e)
	{
		switch (e.State)
		{
		case Tutorial.TutorialState.BlockInput:
			blockLeft = true;
			blockRight = true;
			break;
		case Tutorial.TutorialState.WaitInputLeft:
			blockLeft = false;
			blockRight = true;
			break;
		case Tutorial.TutorialState.WaitInputRight:
			blockLeft = true;
			blockRight = false;
			break;
		case Tutorial.TutorialState.WaitInputLeftOrRight:
			blockLeft = false;
			blockRight = false;
			break;
		case Tutorial.TutorialState.FreeInput:
			blockLeft = false;
			blockRight = false;
			break;
		default:
			blockLeft = false;
			blockRight = false;
			break;
		}
	}

	private void Update()
	{        
		if (GameplayData.Playing && !GameplayData.Pause)
		{
			updateInput();
			onPlayerInput();		
		}
	}

	private void updateInput()
	{	
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				inputBeganT = Time.time;
			}

			// Began and Moved phases always count. A touch held still counts only once more than
			// deltaSensitive seconds have passed since it began, and Ended or Canceled phases
			// clear the input.
			if (Input.GetTouch(0).phase == TouchPhase.Began ||
				(Input.GetTouch(0).phase == TouchPhase.Stationary && Time.time - inputBeganT > deltaSensitive) ||
				Input.GetTouch (0).phase == TouchPhase.Moved)
			{
				// Integer division: on a 1080-wide screen, x up to 540 counts as the left half.
				if (Input.GetTouch(0).position.x <= Screen.width / 2)
				{
					if (blockLeft)
					{
						inputLeft = false;
						inputRight = false;
					}
					else
					{					
						inputLeft = true;
						inputRight = false;
					}
				}
				else
				{
					if (blockRight)
					{
						inputLeft = false;
						inputRight = false;
					}
					else
					{				
						inputLeft = false;
						inputRight = true;
					}
				}
			}
			else
			{
				inputLeft = false;
				inputRight = false;
			}
		}
		else
		{
			inputLeft = false;
			inputRight = false;
		}
	}

	private void onPlayerInput()
	{
		if (inputLeft)
		{
			EventManager.OnPlayerInputKey (InputAction.Left);
		}
		else if (inputRight)
		{
			EventManager.OnPlayerInputKey (InputAction.Right);
		}
	}
}
