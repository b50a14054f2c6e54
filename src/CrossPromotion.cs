/*
 * Shows one cross-promotion icon. On Start it hides the widget, sets up the promotion client and
 * controller, and requests the current promotion. The callback picks an icon, stores its link and
 * title in Database slot 0, and shows the widget. Nothing is shown when the request yields no
 * valid icon list.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using AlleTro;

public class CrossPromotion : MonoBehaviour
{
	private static CrossPromotion instance;
	public static CrossPromotion Instance {
		get {
			return instance;
		}
	}

	public UISprite crossPromotion;
	public UITexture crossPromotionTexture;

	private string urlsCrossPromotion;
	private string namesCrossPromotion;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		initCrossPromotion ();
	}

	private void initCrossPromotion ()
	{
		DisableCrossPromotion ();

		gameObject.AddComponent<ParseInitializeBehaviour> ();
		ParseClient.Initialize ("YOUR_PARSE_APP_ID", "", "https://promo-server.example/parse/");

		CrossPromotionsController promoController = gameObject.AddComponent<CrossPromotionsController> ();
		promoController.Initialize ("DodgePro");

		DownloadCrossPromotion ();
	}

	private void DownloadCrossPromotion ()
	{		
		CrossPromotionsController.instance.GetCurrentPromotion (delegate(Promotions promotions) {
			if (promotions != null && promotions.IsValidPromotion<IconPromotion> ()) {
				List<IconPromotion> icons = promotions.GetPromotionList<IconPromotion> ();

				if (icons.Count > 0) {				
					// Shuffle the list of icons
					for (var i = 0; i < icons.Count; i++) {
						// Each position swaps with a random one from itself to the end; Range with
						// ints excludes the upper bound, so every index stays valid.
						var temp = icons [i];
						var randomIndex = UnityEngine.Random.Range (i, icons.Count);
						icons [i] = icons [randomIndex];
						icons [randomIndex] = temp;
					}


					// List.Sort is not stable, so with the shuffle above, the icon picked from
					// those sharing the lowest order value can vary from run to run.
					icons.Sort (delegate(IconPromotion iPromo1, IconPromotion iPromo2) {
						return iPromo1.order.CompareTo (iPromo2.order);
					});
										
					crossPromotionTexture.mainTexture = icons [0].icon;
					urlsCrossPromotion = icons [0].url;
					namesCrossPromotion = icons [0].title;

					Database.SaveUrlIconCrossPromotion (0, urlsCrossPromotion);
					Database.SaveNameIconCrossPromotion (0, namesCrossPromotion);

					ShowCrossPromotion ();
				}
			}
		});
	}

	public void DisableCrossPromotion ()
	{
		crossPromotion.enabled = false;
		crossPromotionTexture.gameObject.SetActive (false);
	}

	public bool IsCrossPromotionEnabled ()
	{
		return crossPromotion.enabled;
	}

	public void ShowCrossPromotion ()
	{
		crossPromotionTexture.gameObject.SetActive (true);
		crossPromotion.enabled = true;
	}
}
