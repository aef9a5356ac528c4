/*
 * Speaks text with Android's TextToSpeech engine, which is created on the first call. The engine
 * starts asynchronously, so the first text waits in toSpeak and is spoken from OnInit. Later calls
 * speak at once, and QueueMode.Flush cuts off anything still playing.
 */
using System;
using Android.OS;
using Android.Speech.Tts;
using Java.Util;
using CampTrack.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(CampTrack.TextToSpeech_Android))]

namespace CampTrack
{
    public class TextToSpeech_Android : Java.Lang.Object, ITextToSpeech, TextToSpeech.IOnInitListener
    {
        TextToSpeech speaker;
        string toSpeak;
        /// <summary>
        /// Blank or whitespace-only text is ignored and leaves the engine untouched.
        /// </summary>
        public void Speak(string text)
        {
            var ctx = MainActivity.Instance;
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Kept in a field because on the first call the text is spoken from OnInit, not
                // here.
                toSpeak = text;
                if (speaker == null)
                {
                    speaker = new TextToSpeech(ctx, this);
                }
                else
                {
                    speaker.Speak(toSpeak, QueueMode.Flush, null, null);
                }
            }
        }
        #region IOnInitListener implementation
        public void OnInit(OperationResult status)
        {
            // On a failed init nothing is spoken and speaker is cleared, so the next call starts a
            // new engine.
            if (status.Equals(OperationResult.Success))
            {
                speaker.Speak(toSpeak, QueueMode.Flush, null, null);
            }
            else
            {
                speaker = null;
            }
        }
        #endregion
    }

}
