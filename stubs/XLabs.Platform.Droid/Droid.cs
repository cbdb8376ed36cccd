// Stands in for XLabs' Android part: the application activity, and the device (display, language, network) and media picker of a phone, with the switches a host turns.
using System.Globalization;
using System.Threading.Tasks;
using XLabs.Platform.Services;
using XLabs.Platform.Services.Media;

namespace XLabs.Forms
{
	public class XFormsApplicationDroid : Xamarin.Forms.Platform.Android.FormsApplicationActivity
	{
	}
}

namespace XLabs.Platform.Device
{
	public class AndroidDevice : IDevice
	{
		class PhoneDisplay : IDisplay
		{
			public int Width { get { return 1080; } }
			public int Height { get { return 1920; } }
			public double Xdpi { get { return 480; } }
			public double Ydpi { get { return 480; } }
			public double Scale { get { return 3; } }
		}

		public static IDevice CurrentDevice { get; } = new AndroidDevice ();

		public IDisplay Display { get; } = new PhoneDisplay ();
		public INetwork Network { get; } = new Network ();

		public string LanguageCode {
			get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }
		}
	}
}

namespace XLabs.Platform.Services
{
	public class Network : INetwork
	{
		NetworkStatus status = NetworkStatus.ReachableViaWiFiNetwork;

		public event System.Action<NetworkStatus> ReachabilityChanged;

		public NetworkStatus InternetConnectionStatus ()
		{
			return status;
		}

		// The host turns the connection off and on.
		public void SendStatus (NetworkStatus status)
		{
			this.status = status;
			ReachabilityChanged?.Invoke (status);
		}
	}
}

namespace XLabs.Platform.Services.Media
{
	public class MediaPicker : IMediaPicker
	{
		static string handedPhoto;

		// The host hands the picker the photo a person picks or takes; with none, the person cancels.
		public static void HandPhoto (string path)
		{
			handedPhoto = path;
		}

		public Task<MediaFile> SelectPhotoAsync (CameraMediaStorageOptions options)
		{
			return Pick ();
		}

		public Task<MediaFile> TakePhotoAsync (CameraMediaStorageOptions options)
		{
			return Pick ();
		}

		static Task<MediaFile> Pick ()
		{
			var path = handedPhoto;
			handedPhoto = null;
			return path == null ? Task.FromCanceled<MediaFile> (new System.Threading.CancellationToken (true)) : Task.FromResult (new MediaFile (path));
		}
	}
}
