/*
 * Reads the Config attribute on a type, inherited ones included, and returns its path only when
 * its Many flag matches a single or many request; otherwise it returns null.
 */
using System.Reflection;
using Code.Infrastructure.Generators;

namespace Code.Infrastructure.Configs
{
    public class ConfigLocator : IConfigLocator
    {
        public string TryGetConfigAssetReference<TConfig>() => GetPath<TConfig>(false);

        public string TryGetManyConfigAssetReferences<TConfig>() => GetPath<TConfig>(true);

        private static string GetPath<TConfig>(bool many)
        {
            var attribute = typeof(TConfig).GetCustomAttribute<ConfigAttribute>(true);
            return attribute != null && attribute.Many == many ? attribute.Path : null;
        }
    }
}
