// Stands in for Xamarin.Android's Mono.Android.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Speech.Tts
{
    public enum OperationResult { Success = 0 }
    public enum QueueMode { Flush = 0 }
    public enum LanguageAvailableResult { Available = 0 }

    public class TextToSpeech : Java.Lang.Object
    {
        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        /// <summary>
        /// This always reports Success, posted to the caller's context or called at once.
        /// SetLanguage is always Available, and Speak only prints.
        /// </summary>
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            // The engine binds in the background, then tells the listener.
            var main = System.Threading.SynchronizationContext.Current;
            if (main == null) listener?.OnInit(OperationResult.Success);
            else main.Post(s => listener?.OnInit(OperationResult.Success), null);
        }

        public LanguageAvailableResult SetLanguage(Java.Util.Locale locale) => LanguageAvailableResult.Available;

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params)
        {
            Console.WriteLine("speech: " + text);
            return OperationResult.Success;
        }
    }
}
