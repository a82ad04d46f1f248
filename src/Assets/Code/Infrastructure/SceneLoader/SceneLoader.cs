/*
 * Loads and unloads scenes by their SceneId name and keeps one Reflex container per loaded scene,
 * made a child of the root container, in SceneContainerManager.
 */
using System;
using Cysharp.Threading.Tasks;
using Reflex.Core;
using UnityEngine.SceneManagement;

namespace Code.Infrastructure.SceneLoader
{
    public class SceneLoader
    {
        private readonly SceneContainerManager _sceneContainerManager;

        public SceneLoader(SceneContainerManager sceneContainerManager)
        {
            _sceneContainerManager = sceneContainerManager;
        }

        public async UniTask LoadSceneAsync(SceneId sceneId, LoadSceneMode mode, bool activateOnLoad,
            Action<Scene, ContainerBuilder> buildContainer)
        {
            await SceneManager.LoadSceneAsync(sceneId.ToString(), mode);

            var builder = new ContainerBuilder();
            // The parent lets registrations in the scene resolve services from the root container.
            builder.SetParent(Container.RootContainer);
            // The callback gets the loaded scene and the builder before Build, so it can register
            // scene objects, as TestingState does with the player's components.
            buildContainer?.Invoke(SceneManager.GetSceneByName(sceneId.ToString()), builder);
            _sceneContainerManager.ScenesContainers[sceneId] = builder.Build();
        }

        public async UniTask UnloadSceneAsync(SceneId sceneId)
        {
            // The container is disposed and removed before the scene unloads; a scene not loaded
            // through this class throws KeyNotFoundException here.
            _sceneContainerManager.ScenesContainers[sceneId].Dispose();
            _sceneContainerManager.ScenesContainers.Remove(sceneId);
            await SceneManager.UnloadSceneAsync(sceneId.ToString());
        }
    }
}
