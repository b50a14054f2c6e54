// Stand-in for the UniRate rating prompt: asking to rate opens the store's rating page (printed; the network is
// taken as available).
using System;

public class UniRate
{
	private static UniRate instance;

	public static UniRate Instance
	{
		get { return instance ?? (instance = new UniRate()); }
	}

	public void RateIfNetworkAvailable()
	{
		Console.WriteLine("[unirate] rating page opens");
	}
}
