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

				var min = Math.Min(Width, Height) / 2;
				var borderWidth = circleImage.BorderWidth * 2;
				min -= borderWidth / 2;

				var c = new Path();

				c.AddCircle(Width / 2, Height / 2, min, Path.Direction.Ccw);
				canvas.Save();
				canvas.ClipPath(c);
				bool maybe = base.DrawChild(canvas, child, drawingTime);

				canvas.Restore();

				var c1 = new Path();
				c1.AddCircle(Width/2, Height/2, min, Path.Direction.Ccw);
				var paint = new Paint();
				paint.AntiAlias = true;
				paint.StrokeWidth = circleImage.BorderWidth*2;
				paint.SetStyle(Paint.Style.Stroke);

				paint.Color = circleImage.BorderColor.ToAndroid();
				canvas.DrawPath(c1, paint);

				paint.Dispose();
				c1.Dispose();

				return maybe;
			} catch(Exception e) {
				
			}

			return base.DrawChild(canvas, child, drawingTime);

		}
	}
}
