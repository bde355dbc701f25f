// Stand-in for Unity Standard Assets' ScreenOverlay image effect: the overlay strength that the
// game fades; nothing is drawn.
public class ScreenOverlay : PostEffectsBase
{
    public float intensity = 1.0f;
}
