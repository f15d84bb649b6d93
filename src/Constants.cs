/// <summary>
/// Shared values; the canvas-group alphas of a fully hidden and a fully shown element.
/// </summary>
public static class Constants
{
    public const float FADE_ALPHA_TRANSPARENT = 0f;
    public const float FADE_ALPHA_OPAQUE = 1f;
}
