/// <summary>
/// The kind of a part and of the connector that takes it. The names are written exactly as they
/// appear in part and connector names (OB1_L_Wing_02, Connector_L_Wing), because ToString is
/// matched against those names. NULL is "no type", e.g. a transform that is not a connector.
/// </summary>
public enum ModelSegmentType
{
	NULL,
	Core,
	Engine,
	Gun,
	Flap,
	L_Wing,
	R_Wing,
	Front,
	hyperdrive
}
