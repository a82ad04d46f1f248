/*
 * Looks up a config type's asset path, for one asset or many.
 */
namespace Code.Infrastructure.Configs
{
    public interface IConfigLocator
    {
        string TryGetConfigAssetReference<TConfig>();
        string TryGetManyConfigAssetReferences<TConfig>();
    }
}
