/// <summary>
/// Colour families a mission can ask for; NONE means no colour requirement.
/// </summary>
public enum BrickColorCategory
{
	NONE,
	Black,
	Blue,
	Brown,
	Green,
	Orange,
	Red,
	White,
	Yellow
}
