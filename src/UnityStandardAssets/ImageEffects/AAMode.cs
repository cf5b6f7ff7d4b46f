/*
 * Declares the AAMode enum: seven choices, numbered 0 to 6 in order.
 */
namespace UnityStandardAssets.ImageEffects
{
    public enum AAMode
    {
        FXAA2,
        FXAA3Console,
        FXAA1PresetA,
        FXAA1PresetB,
        NFAA,
        SSAA,
        DLAA,
    }
}
