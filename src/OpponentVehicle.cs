/*
 * Drives an opponent's turn-signal lights, but only when the game runs in the Forward direction.
 * Start finds the children tagged IndicatorLeft and IndicatorRight and switches both off. Each
 * Update then lights one side when a random lane change begins, toggles it every quarter second of
 * race time while the change lasts, and switches it off when the change ends.
 */
using UnityEngine;

public class OpponentVehicle : Opponent
{
	private enum Indicator
	{
		None,
		Left,
		Right
	}

	private GameObject lightIndicatorLeft;
	private GameObject lightIndicatorRight;
	private Indicator flashingIndicator;
	private float indicatorTime;

	private void Start()
	{
		if (GameplayData.Direction == GameDirection.Forward)
		{
			findIndicators ();
			disableIndicator (Indicator.Left);
			disableIndicator (Indicator.Right);
		}
	}

	private void Update()
	{
		if (GameplayData.Direction == GameDirection.Forward)
			updateIndicators ();
	}

	private void findIndicators()
	{
		// The true argument includes inactive children, so lights that start switched off are
		// still found; the vehicle's own transform is checked too.
		foreach (Transform t in transform.GetComponentsInChildren<Transform>(true))
		{
			if (t.tag == "IndicatorLeft")
				lightIndicatorLeft = t.gameObject;
			else if (t.tag == "IndicatorRight")
				lightIndicatorRight = t.gameObject;

			if (lightIndicatorLeft != null && lightIndicatorRight != null)
				break;
		}
	}

	private void enableIndicator()
	{
		if (isRandomChangeToLeft())
		{
			disableIndicator (Indicator.Right);
			enableIndicator (Indicator.Left);
		}
		else if (isRandomChangeToRight ())
		{
			disableIndicator (Indicator.Left);
			enableIndicator (Indicator.Right);
		}
	}

	private void enableIndicator(Indicator indicator)
	{
		GameObject indicatorToggle = (indicator == Indicator.Left ? lightIndicatorLeft : lightIndicatorRight);
		indicatorToggle.SetActive(true);
		flashingIndicator = indicator;
		indicatorTime = GameplayData.RaceTime;
	}

	private void disableIndicator(Indicator indicator)
	{
		GameObject indicatorToggle = (indicator == Indicator.Left ? lightIndicatorLeft : lightIndicatorRight);
		indicatorToggle.SetActive(false);
		flashingIndicator = Indicator.None;
	}

	private void flashIndicator(Indicator indicator)
	{
		GameObject indicatorToggle = (indicator == Indicator.Left ? lightIndicatorLeft : lightIndicatorRight);
		indicatorToggle.SetActive(!indicatorToggle.activeSelf);
		indicatorTime = GameplayData.RaceTime;
	}

	private void updateIndicators()
	{
		if (isChangingToRandomLane ())
		{
			if (flashingIndicator == Indicator.None)
			{
				// If neither random-change check holds this frame, the state stays None and a side
				// is chosen again on the next frame.
				enableIndicator ();
			}
			else if (GameplayData.RaceTime - indicatorTime > 0.25f)
			{
				flashIndicator (flashingIndicator);
			}
		}
		else if (flashingIndicator != Indicator.None)
		{
			disableIndicator(flashingIndicator);
		}
	}
}
