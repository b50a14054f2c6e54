using UnityEngine;

public class OpponentAnimal : Opponent
{
	public OpponentAnimal()
	{

	}
}
