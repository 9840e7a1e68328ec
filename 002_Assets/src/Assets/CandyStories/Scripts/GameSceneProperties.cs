namespace Assets.WelnoNix
{
    using UnityEngine;

    /// <summary>
    /// Parameters to be passed between scenes when loading
    /// (required since we have to unload and load things to save memory)
    /// </summary>
    static class GameSceneProperties
    {
        /// <summary>
        /// Defaults to 1 when no scene has set a level before loading.
        /// </summary>
        public static int CurrentLevel = 1;
    }
}
