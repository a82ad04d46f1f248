/*
 * Marks a config class with its asset path and whether several assets share it; ConfigLocator
 * checks Many against the kind of request.
 */
using System;

namespace Code.Infrastructure.Generators
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ConfigAttribute : Attribute
    {
        public string Path { get; }
        public bool Many { get; }

        public ConfigAttribute(string path, bool many = false, bool generated = true)
        {
            Path = path;
            Many = many;
        }
    }
}
