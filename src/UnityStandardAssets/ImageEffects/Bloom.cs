/*
 * Declares four enums with no behaviour; each value takes its default integer, counting up from
 * zero in declaration order.
 */
namespace UnityStandardAssets.ImageEffects
{
    public enum LensflareStyle34
    {
        Ghosting,
        Anamorphic,
        Combined,
    }

    public enum TweakMode34
    {
        Basic,
        Complex,
    }

    public enum HDRBloomMode
    {
        Auto,
        On,
        Off,
    }

    public enum BloomScreenBlendMode
    {
        Screen,
        Add,
    }
}
