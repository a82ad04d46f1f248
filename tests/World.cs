/*
 * Test helpers that reset engine, input, asset-catalog and container state, then start the host
 * and step two frames; spawn a fighter through an additive scene load; and run commands,
 * collecting their output. Parallel test runs are turned off because these helpers act on shared
 * static state.
 */
using System.IO;
using Code.Game.OfficeGame.Entities;
using Example;
using Reflex.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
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
            // Start always begins from a reset, so state from earlier tests is cleared first.
            Reset();
            Host.Start();
            Engine.Frames(2);
        }

        public static GameObject Spawn(string name, Vector3 position)
        {
            GameObject fighter = null;
            // The fighter is set only inside the scene callback, so Spawn returns whatever that
            // callback has assigned by the time the load call returns.
            SceneManager.RegisterScene(name, () => fighter = GameWorld.Fighter(name, position, 0f, EntityTeam.Neutral, 50));
            SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            return fighter;
        }

        public static string Run(params string[] commands)
        {
            var output = new StringWriter();
            // All commands write into one writer, so their outputs are joined in the order given.
            foreach (var command in commands)
                Host.Run(command, output);
            return output.ToString();
        }
    }
}
