using UnityEngine;

/// <summary>
/// The connector icon for one part type: the texture shown while the connector is selected and
/// the one shown otherwise.
/// </summary>
public class ModelTypeSprite : MonoBehaviour
{
	public Texture textureActive;
	public Texture textureDefault;
}
