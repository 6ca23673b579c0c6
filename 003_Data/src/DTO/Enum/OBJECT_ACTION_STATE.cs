/*
 * Two action states a detected body can carry: idle or moving.
 */
namespace Data.DTO.Enum
{
    /// <summary>
    /// https://www.stereolabs.com/docs/api/structsl_1_1ObjectData.html#ad7541ff54bfec20b695748cf7f63b986
    /// </summary>
    public enum OBJECT_ACTION_STATE
    {
        IDLE,
        MOVING
    }
}
