/*
 * Instantiates UI panels from Addressables at "UI/{type}", under the caller's parent or under a
 * shared canvas built on first need from the CanvasSettings config. With reuseLoaded, one panel
 * per type is cached and returned by later calls; without it, each call makes a fresh panel that
 * is not cached.
 */
using System.Collections.Generic;
using Code.Infrastructure.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Code.Infrastructure.UI
{
    public class UIFactory : IUIFactory
    {
        private readonly SingleConfig<CanvasSettings> _canvasSettings = new();
        private readonly Dictionary<UIPanelType, UIPanel> _loadedPanels = new();
        private Canvas _canvas;

        public async UniTask<UIPanel> LoadPanel(UIPanelType panelType, bool reuseLoaded = true, Transform parent = null)
        {
            // The bool check on the cached panel fails once it is destroyed, for example by
            // Dispose, so a new panel is loaded in its place.
            if (reuseLoaded && _loadedPanels.TryGetValue(panelType, out var loaded) && loaded)
                return loaded;

            // The canvas is built lazily and rebuilt if it has been destroyed.
            if (!_canvas)
                _canvas = CreateCanvas(await _canvasSettings.LoadConfig());

            var reference = new AssetReference($"UI/{panelType}");
            // A missing or destroyed parent falls back to the canvas.
            var instance = await Addressables.InstantiateAsync(reference, parent ? parent : _canvas.transform).ToUniTask();
            var panel = instance.GetComponent<UIPanel>();
            if (reuseLoaded)
                _loadedPanels[panelType] = panel;
            return panel;
        }

        private static Canvas CreateCanvas(CanvasSettings settings)
        {
            // Host's screen listing recognises health bars by this canvas name.
            var canvasObject = new GameObject("UICanvas");
            // The canvas, and every panel under it, persists across scene loads.
            Object.DontDestroyOnLoad(canvasObject);
            var canvas = canvasObject.AddComponent<Canvas>();
            canvas.renderMode = settings.RenderMode;
            canvas.sortingOrder = settings.OrderInLayer;
            canvas.planeDistance = settings.PlaneDistance;
            var scaler = canvasObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = settings.ScaleMode;
            scaler.referenceResolution = new Vector2(settings.ReferenceResolutionX, settings.ReferenceResolutionY);
            return canvas;
        }
    }
}
