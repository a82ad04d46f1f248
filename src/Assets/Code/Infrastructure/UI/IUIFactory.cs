/*
 * Declares async loading of a UI panel by type, with reuseLoaded defaulting to true and an
 * optional parent.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Infrastructure.UI
{
    public interface IUIFactory
    {
        UniTask<UIPanel> LoadPanel(UIPanelType panelType, bool reuseLoaded = true, Transform parent = null);
    }
}
