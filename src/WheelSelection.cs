/*
 * While not playing, spins the wheel about its x axis by selectionSpeed degrees each frame.
 * Enabling and EndRace reset the speed to 20. SelectToPlay starts a sprint in which the speed
 * grows by 0.1 per frame until it reaches about 25, which takes roughly 50 frames.
 */
using UnityEngine;

public class WheelSelection : MonoBehaviour 
{	
	private bool selectionSprint = false;
	private float selectionSpeed;
	private float selectionSpeedDefault = 20;

	void OnEnable()
	{
		initSelection ();
		addEventListeners ();
	}

	void OnDisable()
	{
		removeEventListeners ();
	}

	private void addEventListeners()
	{
		EventManager.SelectToPlay += selectToPlayHandler;
		EventManager.EndRace += endRunningHandler;
	}

	private void removeEventListeners()
	{
		EventManager.SelectToPlay -= selectToPlayHandler;
		EventManager.EndRace -= endRunningHandler;
	}

	private void initSelection()
	{
		selectionSprint = false;
		selectionSpeed = selectionSpeedDefault;
	}

	private void selectToPlayHandler(object sender, SelectToPlayEventArgs e)
	{
		selectionSprint = true;
	}

	private void endRunningHandler(object sender, System.EventArgs e)
	{
		initSelection ();
	}

	private void Update()
	{		
		if (!GameplayData.Playing)
		{
			updateSelectionSpeed ();
			transform.Rotate (Vector3.right * selectionSpeed);
		}
	}

	private void updateSelectionSpeed()
	{
		if (selectionSprint && selectionSpeed < selectionSpeedDefault + 5)
		{
			selectionSpeed += 0.1f;
		}
	}
}
