/*
 * Holds each loaded scene's container, keyed by scene, in an observable dictionary.
 */
using ObservableCollections;
using Reflex.Core;

namespace Code.Infrastructure.SceneLoader
{
    public class SceneContainerManager
    {
        public ObservableDictionary<SceneId, Container> ScenesContainers { get; } = new();
    }
}
