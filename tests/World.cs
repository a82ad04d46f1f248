using System.IO;
using Example;
using Reflex.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleMode.Tests
{
    public static class World
    {
        public static void Reset()
        {
            Engine.Reset();
            InputSystem.Reset();
            Addressables.ClearCatalog();
            Container.RootContainer = null;
            Engine.Start(null);
        }

        public static void Start()
        {
            Reset();
            Host.Start();
            Engine.Frames(2);
        }

        public static string Run(params string[] commands)
        {
            var output = new StringWriter();
            foreach (var command in commands)
                Host.Run(command, output);
            return output.ToString();
        }
    }
}
