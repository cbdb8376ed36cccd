/*
 * Subclasses the Android image renderer without adding any behavior.
 */
using Xamarin.Forms.Platform.Android;

namespace Bodyweight.Droid
{
    public class CachedWebImageRenderer : ImageRenderer
    {
    }
}
