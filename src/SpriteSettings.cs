using UnityEngine;

/// <summary>
/// Connector icons shared by every part type: shown on a connector that already holds a part,
/// selected and not.
/// </summary>
public class SpriteSettings : MonoBehaviour
{
	public Texture configureTextureActive;
	public Texture configureTextureDefault;
}
