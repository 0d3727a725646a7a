/*
 * Two types with only empty constructors and no members: Speech and an EventArgs subclass.
 */
using System;

namespace Wellanor.Mobile.UI.Medias
{
    public class Speech
    {
        public Speech()
        {
        }
    }

    public class SpeechRecognitionEventArgs : EventArgs
    {
        public SpeechRecognitionEventArgs()
        {
        }
    }
}
