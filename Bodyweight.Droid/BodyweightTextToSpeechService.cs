/*
 * Speaks text in a requested language through Android's TextToSpeech engine, which is created on
 * the first call and can speak only after its init callback reports success. The text and language
 * are stored in fields so that the callback, or any later call, speaks the latest request.
 */
using System.Collections.Generic;
using Android.Speech.Tts;
using Xamarin.Forms;
using XLabs.Platform.Services;

namespace Bodyweight.Droid
{
    public class BodyweightTextToSpeechService : Java.Lang.Object, ITextToSpeechService, TextToSpeech.IOnInitListener
    {
        TextToSpeech speaker;
        string text;
        string language;

        public void Speak(string text, string language)
        {
            this.text = text;
            this.language = language;
            if (speaker == null)
            {
                speaker = new TextToSpeech(Forms.Context, this);
            }
            else
            {
                SpeakNow();
            }
        }

        public void OnInit(OperationResult status)
        {
            if (status == OperationResult.Success)
            {
                SpeakNow();
            }
        }

        void SpeakNow()
        {
            speaker.SetLanguage(new Java.Util.Locale(language));
            // Flush mode drops speech that is queued or still playing, so each call cuts off the
            // previous utterance.
            speaker.Speak(text, QueueMode.Flush, (IDictionary<string, string>)null);
        }
    }
}
