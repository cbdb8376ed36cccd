// Stands in for XLabs.Platform (device, display, network, speech and media picker contracts) and XLabs.Forms (ExtendedEntry).
using System;
using System.Threading.Tasks;

namespace XLabs.Platform.Device
{
	public interface IDisplay
	{
		int Width { get; }
		int Height { get; }
		double Xdpi { get; }
		double Ydpi { get; }
		double Scale { get; }
	}

	public static class DisplayExtensions
	{
		public static double ScreenWidthInches (this IDisplay display)
		{
			return display.Width / display.Xdpi;
		}

		public static double ScreenHeightInches (this IDisplay display)
		{
			return display.Height / display.Ydpi;
		}

		public static double WidthRequestInInches (this IDisplay display, double inches)
		{
			return inches * display.Xdpi / display.Scale;
		}

		public static double HeightRequestInInches (this IDisplay display, double inches)
		{
			return inches * display.Ydpi / display.Scale;
		}
	}

	public interface IDevice
	{
		IDisplay Display { get; }
		XLabs.Platform.Services.INetwork Network { get; }
		string LanguageCode { get; }
	}
}

namespace XLabs.Platform.Services
{
	public enum NetworkStatus { NotReachable, ReachableViaWiFiNetwork }

	public interface INetwork
	{
		event Action<NetworkStatus> ReachabilityChanged;
		NetworkStatus InternetConnectionStatus ();
	}

	public interface ITextToSpeechService
	{
		void Speak (string text, string language);
	}
}

namespace XLabs.Platform.Services.Geolocation
{
	/// <summary>
	/// None of XLabs' geolocation members are declared.
	/// </summary>
	public interface IGeolocator
	{
	}
}

namespace XLabs.Platform.Services.Media
{
	public enum CameraDevice { Front }

	public class CameraMediaStorageOptions
	{
		public CameraDevice DefaultCamera { get; set; }
	}

	public class MediaFile
	{
		public MediaFile (string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}

	public interface IMediaPicker
	{
		Task<MediaFile> SelectPhotoAsync (CameraMediaStorageOptions options);
		Task<MediaFile> TakePhotoAsync (CameraMediaStorageOptions options);
	}
}


namespace XLabs.Forms.Controls
{
	/// <summary>
	/// HasBorder and XAlign are plain properties here, so they can't be bound and raise no change,
	/// unlike XLabs' bindable properties.
	/// </summary>
	public class ExtendedEntry : Xamarin.Forms.Entry
	{
		public bool HasBorder { get; set; } = true;
		public Xamarin.Forms.TextAlignment XAlign { get; set; }
	}
}
