using GameFramework.GameObjects.Components;

namespace NORRELIX.Utilities
{
    /// <summary>
    /// The one component of its type in the scene, reached through Instance.
    /// </summary>
    public class MonoSingleton<T> : Singleton<T> where T : MonoSingleton<T>
    {
    }
}
