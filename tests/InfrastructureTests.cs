/*
 * Tests the game's support code against the stubbed engine: the prefab-backed pool, loading
 * configs through the config locator and Addressables (with handle counting and label checks), the
 * volume service across scene loads, and the hitbox drawers. Each test resets the world; the
 * config and volume tests also replace the root container with one that holds only ConfigLocator.
 * Assets are put into the stub Addressables catalog under keys and labels before the code under
 * test loads them.
 */
using System;
using System.IO;
using System.Linq;
using Code.Infrastructure.Configs;
using Code.Infrastructure.Utils;
using Code.Infrastructure.Volume;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.HitBoxes;
using Reflex.Core;
using Reflex.Enums;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace BattleMode.Tests
{
    public class InfrastructureTests
    {
        /// <summary>
        /// The new root container holds only ConfigLocator, a lazy singleton resolved as
        /// IConfigLocator, which the config and volume code look up.
        /// </summary>
        private static void RootWithConfigLocator() =>
            Container.RootContainer = new ContainerBuilder()
                .RegisterType(typeof(ConfigLocator), new[] { typeof(IConfigLocator) }, Lifetime.Singleton, Resolution.Lazy)
                .Build();

        [Fact]
        public void UltraGenericPoolMakesFromPrefabReusesReleasedAndClearDestroysPooled()
        {
            World.Reset();
            var prefab = SceneManager.CreatePrefab(() => new GameObject("Marker").AddComponent<PlayerDecisionMarker>());
            var pool = new UltraGenericPool<PlayerDecisionMarker> { Prefab = prefab };

            var first = pool.Get();
            // Get makes a copy of the prefab, never hands out the prefab itself, and returns it
            // active.
            Assert.NotSame(prefab, first);
            Assert.True(first.gameObject.activeSelf);
            pool.Release(first);
            Assert.False(first.gameObject.activeSelf);
            // A released item is switched off and handed back by the next Get.
            Assert.Same(first, pool.Get());

            pool.Release(first);
            pool.Clear();
            // Clear destroys pooled items; == uses Unity's equality, so a destroyed object reads
            // as null.
            Assert.True(first == null);
        }

        [Fact]
        public void ConfigsLoadThroughLocatorAndCatalogAndLabelsAreChecked()
        {
            World.Reset();
            RootWithConfigLocator();
            var markerConfig = ScriptableObject.CreateInstance<PlayerDecisionMarkerConfig>();
            var wait = new BattleActionParameters { ActionType = BattleActionType.Wait };
            var move = new BattleActionParameters { ActionType = BattleActionType.Move };
            Addressables.AddAsset("Configs/PlayerDecisionMarker", markerConfig);
            // Both action configs share the BattleActions label, and the asset labelled Other has
            // to stay out of that load.
            Addressables.AddAsset("Wait", wait, "Configs/BattleActions");
            Addressables.AddAsset("Move", move, "Configs/BattleActions");
            Addressables.AddAsset("Empty", new object(), "Other");

            // The handle count is taken first, so the later check shows that Dispose released
            // every handle the loads opened.
            int handles = Addressables.LoadedHandles;
            var single = new SingleConfig<PlayerDecisionMarkerConfig>();
            Assert.Same(markerConfig, single.LoadConfig().AsTask().Result);
            Assert.Same(markerConfig, single.Config);
            var many = new MultipleConfig<BattleActionParameters>();
            // Configs come back in the order they were added.
            Assert.Equal(new[] { wait, move }, many.LoadConfigs().AsTask().Result);
            many.Dispose();
            single.Dispose();
            Assert.Equal(handles, Addressables.LoadedHandles);

            Assert.True(AddressablesUtilities.CheckLabelExists("Configs/BattleActions").AsTask().Result);
            Assert.False(AddressablesUtilities.CheckLabelExists("Missing").AsTask().Result);
            // A null label counts as missing.
            Assert.False(AddressablesUtilities.CheckLabelExists(null).AsTask().Result);
        }

        [Fact]
        public void VolumeServiceLoadsKeepsAcrossScenesAndRemovesVolumes()
        {
            World.Reset();
            RootWithConfigLocator();
            // This factory loads before any volume settings are in the catalog, so it has none and
            // its LoadVolume fails at the end of the test.
            var empty = new VolumeFactory(Container.RootContainer.Resolve<IConfigLocator>());
            empty.LoadConfigs().AsTask().Wait();

            var prefab = SceneManager.CreatePrefab(() => new GameObject("Fog").AddComponent<UnityEngine.Rendering.Volume>());
            Addressables.AddAsset("Volumes/Fog", prefab.gameObject);
            Addressables.AddAsset("FogSettings", new VolumeSettings
                { prefab = new AssetReference("Volumes/Fog"), id = VolumeId.Battle, doNotDestroyOnLoad = true },
                "Configs/PostProcessing/VolumeSetting");
            SceneManager.RegisterScene("Empty", () => { });
            var factory = new VolumeFactory(Container.RootContainer.Resolve<IConfigLocator>());
            factory.LoadConfigs().AsTask().Wait();
            var service = new VolumeService(factory);

            service.LoadVolume(VolumeId.Battle).AsTask().Wait();
            // Loading another scene leaves the volume in place because its settings mark it
            // doNotDestroyOnLoad.
            SceneManager.LoadSceneAsync("Empty");
            var volume = Object.FindObjectsByType<UnityEngine.Rendering.Volume>().Single();
            Assert.NotSame(prefab, volume);
            service.RemoveVolume(VolumeId.Battle);
            Assert.True(volume == null);
            // The factory's error reaches the test wrapped in AggregateException by Task.Wait.
            Assert.Throws<AggregateException>(() => empty.LoadVolume(VolumeId.Battle).AsTask().Wait());
        }

        [Fact]
        public void HitboxDrawersRenderBoxesEachFrameUntilExpiredAndNeedTheShader()
        {
            World.Reset();
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
            // Resets HitboxDrawer's static state by reflection and unhooks its camera callback, so
            // the drawer acts as if it had never been set up. A delegate for the same static
            // method compares equal, which is why the -= works.
            typeof(HitboxDrawer).GetField("_initialized", hidden)!.SetValue(null, false);
            typeof(HitboxDrawer).GetField("_material", hidden)!.SetValue(null, null);
            Camera.onPreCull -= typeof(HitboxDrawer).GetMethod("OnPreCullLegacy", hidden)!.CreateDelegate<Action<Camera>>();
            new GameObject("Main Camera").AddComponent<Camera>();
            var box = new GameObject("Box").AddComponent<BoxCollider>();
            // Console output is captured while drawing: without the shader nothing is drawn and
            // the message mentions HitboxVisualizer.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            HitboxDrawer.DrawBox(box, Color.red, 1f);
            Console.SetOut(console);
            Engine.Frame();
            Assert.Contains("HitboxVisualizer", log.ToString());
            Assert.Empty(Graphics.DrawnThisFrame);

            Shader.Register("Custom/HitboxVisualizer");
            // With the shader registered, each drawer queues one box lasting 0.05 s.
            HitboxDrawer.DrawBox(box, Color.red, 0.05f);
            HitBoxUtil.DrawBox(Vector3.zero, Vector3.one, Quaternion.identity, new Material(Shader.Find("Custom/HitboxVisualizer")), 0.05f);
            Engine.Frame();
            // Both boxes are drawn on two frames in a row and are gone two frames later, once
            // their time runs out.
            Assert.Equal(2, Graphics.DrawnThisFrame.Count);
            Engine.Frame();
            Assert.Equal(2, Graphics.DrawnThisFrame.Count);
            Engine.Frames(2);
            Assert.Empty(Graphics.DrawnThisFrame);
        }
    }
}
