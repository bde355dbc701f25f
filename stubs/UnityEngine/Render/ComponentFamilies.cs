// Part of the engine stand-in: the component families' share of EngineLoop's frame (physics
// triggers after each fixed step, camera rendering after LateUpdate) and of its Reset.
namespace UnityEngine
{
    internal static class ComponentFamilies
    {
        internal static void AfterFixedStep() { Physics.Step(); }

        internal static void Render() { Camera.RenderAll(); }

        internal static void Reset()
        {
            Shader.Reset();
            RenderSettings.Reset();
            QualitySettings.Reset();
            RenderTexture.active = null;
            RenderTexture.ResetScreen();
            Camera.onPreCull = null;
            Camera.onPreRender = null;
            Camera.onPostRender = null;
            Physics.Reset();
            Microphone.Reset();
        }
    }
}
