/// <summary>
/// Weights for blending between two values.
/// </summary>
public static class Interpolate {
    /// <summary>
    /// 3t² - 2t³ for t in 0..1: flat at both ends, so blended cells meet without creases.
    /// </summary>
    public static float SmoothstepInterpolate(float t) {
        return t * t * (3 - 2 * t);
    }
}
