/*
 * Concrete subclass of the abstract Player, adding nothing, so it can be attached.
 */
using UnityEngine;

public class PlayerAnimal : Player
{

}
