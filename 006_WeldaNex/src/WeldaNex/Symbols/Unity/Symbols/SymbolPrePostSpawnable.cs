using UnityEngine;

namespace pelvotro.unityui
{
    /// <summary>
    /// Interface to a pre/post spawnable component
    /// </summary>
    public interface SymbolPrePostSpawnable
    {
        /// <summary>
        /// Prespawn event
        /// </summary>
        object PreSpawnSymbol();

        /// <summary>
        /// Post spawn event
        /// </summary>
        void PostSpawnSymbol(object preData, GameObject tempSpawnedObject);

        /// <summary>
        /// Triggered when a symbol is fully initialized (after post prespawn hooks)
        /// </summary>
        void OnSymbolSpawned();
    }
}
