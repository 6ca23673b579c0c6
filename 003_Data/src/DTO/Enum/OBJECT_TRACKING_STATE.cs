/*
 * Tracking states of a body; FrameData filters out bodies marked OFF.
 */
namespace Data.DTO.Enum
{
    public enum OBJECT_TRACKING_STATE
    {
        OFF,
        OK,
        SEARCHING,
        TERMINATE
    }
}
