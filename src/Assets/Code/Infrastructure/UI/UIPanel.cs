using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Infrastructure.UI
{
    /// <summary>
    /// Base panel whose default Open and Close only switch the object's active state and finish at
    /// once. Dispose destroys the object, after which UIFactory loads a new panel of that type.
    /// </summary>
    public abstract class UIPanel : MonoBehaviour, IDisposable
    {
        public virtual UniTask Open(CancellationToken cts = default)
        {
            gameObject.SetActive(true);
            return UniTask.CompletedTask;
        }

        public virtual UniTask Close(CancellationToken cts = default)
        {
            gameObject.SetActive(false);
            return UniTask.CompletedTask;
        }

        public void Dispose() => Destroy(gameObject);
    }
}
