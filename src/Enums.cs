/// <summary>
/// Option sets shared by the game; six of them appear in the race events, where GameShots.On
/// becomes CharacterShotObjects.Bananas at race start.
/// </summary>
public enum GameDirection
{
	Forward,
	Backward,
	Static
}

public enum GameEnvironment
{
	Land,
	Air
}

public enum GameDaytime
{
	Day,
	Night
}

public enum GameCategory
{
	Vehicle,
	Animal
}

public enum GameAnimation
{
	Legacy,
	Mecanim
}

public enum GameShots
{
	Off,
	On
}

public enum InputAction
{
	None,
	Left,
	Right
}

public enum CharacterShotObjects
{
	None,
	Bananas
}

public enum PoolObjType
{
	Opponent,
	Turbo,
	Checkpoint,
	Shot
}

public enum ThemeId
{
	Default
}
