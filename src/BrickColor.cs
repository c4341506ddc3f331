/// <summary>
/// The brick colours a ship can be painted with. Each name carries the colour's number and its
/// RGB value (Color020Hex0Xa1030C is colour 020, RGB A1030C); specifications store the name.
/// </summary>
public enum BrickColor
{
	Color014Hex0X879291,
	Color016Hex0X050605,
	Color020Hex0Xa1030C,
	Color992Hex0X535353,
	// The painting's built-in schemes name these by hex only, and missions ask for a green; their
	// numbers (9xx) are this project's own, not catalogue numbers.
	Color901Hex0XCBCBC8,
	Color902Hex0XFFFFFF,
	Color903Hex0X00056C,
	Color904Hex0XF28B00,
	Color905Hex0XAA9A6E,
	Color906Hex0XFFE330,
	Color907Hex0XC06718,
	Color908Hex0XBBAD92,
	Color909Hex0XF90B00,
	Color910Hex0X00852B
}
