/*
 * Keys for the camera states; CameraBattleModeState handles BattleMode.
 */
namespace Code.Infrastructure.Camera
{
    public enum CameraMode
    {
        BattleMode
    }
}
