/// <summary>
/// The brick colours a ship can be painted with. Each name carries the colour's number and its
/// RGB value (Color020Hex0Xa1030C is colour 020, RGB A1030C); specifications store the name.
/// </summary>
public enum BrickColor
{
	Color014Hex0X879291,
	Color016Hex0X050605,
	Color020Hex0Xa1030C,
	Color992Hex0X535353
}
