using UnityEngine;

namespace StormboundFalseSon.Modules
{
    /// <summary>
    /// The frame rate of the last frame, read from the unscaled frame time.
    /// </summary>
    public static class FPSCounter
    {
        public static float currentFPS => 1f / Time.unscaledDeltaTime;
    }
}
