/// <summary>
/// Three zone shapes, Box, Sphere and Capsule; Box is 0 and so the default.
/// </summary>
public enum ZoneShapeType
{
	Box,
	Sphere,
	Capsule
}
