/*
 * Scene keys; each name is also the scene name loaded.
 */
namespace Code.Infrastructure.SceneLoader
{
    public enum SceneId
    {
        Testing,
        Battle
    }
}
