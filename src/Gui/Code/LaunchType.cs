/*
 * Launch modes; NotSpecified is declared last, so it is not the default value.
 */
namespace Gui.Code
{
    public enum LaunchType
    {
        IceStormCustom,
        SlingshotCustom,
        DuelCustom,
        ImageQuality,
        NotSpecified
    };
}
