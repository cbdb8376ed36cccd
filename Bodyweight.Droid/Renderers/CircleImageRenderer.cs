/*
 * Draws an image clipped to a circle with a border ring on Android. OnElementChanged sets software
 * layering when the renderer first attaches. DrawChild clips the canvas, lets the base renderer
 * draw the child, restores the canvas and then strokes the border. If any step throws, it draws
 * the child unclipped.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof(Bodyweight.CircleImage), typeof(Bodyweight.Droid.CircleImageRenderer))]

namespace Bodyweight.Droid
{
    public class CircleImageRenderer : CachedWebImageRenderer
    {
		protected override void OnElementChanged (ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged(e);
			if (e.OldElement == null)
			{
				// Below API 18, hardware-accelerated canvases don't support ClipPath, so the view
				// is drawn in software instead.
				if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr2)
				{
					SetLayerType(LayerType.Software, null);
				}
			}
		}

		protected override bool DrawChild (Canvas canvas, global::Android.Views.View child, long drawingTime)
		{
			try {
				var circleImage = (CircleImage)Element;

				// Take a 200x100 view with BorderWidth 3: the radius is 50 − 3 = 47, and the
				// 6-pixel stroke centred on it spans 44 to 50, so it stays inside the view.
				var min = Math.Min(Width, Height) / 2;
				var borderWidth = circleImage.BorderWidth * 2;
				min -= borderWidth / 2;

				var clipPath = new Path();

				clipPath.AddCircle(Width / 2, Height / 2, min, Path.Direction.Ccw);
				canvas.Save();
				canvas.ClipPath(clipPath);
				bool result = base.DrawChild(canvas, child, drawingTime);

				canvas.Restore();

				var borderPath = new Path();
				borderPath.AddCircle(Width/2, Height/2, min, Path.Direction.Ccw);
				var paint = new Paint();
				paint.AntiAlias = true;
				paint.StrokeWidth = circleImage.BorderWidth*2;
				paint.SetStyle(Paint.Style.Stroke);

				paint.Color = circleImage.BorderColor.ToAndroid();
				canvas.DrawPath(borderPath, paint);

				paint.Dispose();
				borderPath.Dispose();

				return result;
			} catch(Exception e) {
				
			}

			return base.DrawChild(canvas, child, drawingTime);

		}
	}
}
