// Stand-in for the Plugin.TextToSpeech SDK: prints what it would say.
using System;
using System.Threading.Tasks;

namespace Plugin.TextToSpeech
{
    public static class CrossTextToSpeech
    {
        public static TextToSpeech Current { get; } = new TextToSpeech();
    }

    public class TextToSpeech
    {
        public Task Speak(string text)
        {
            Console.WriteLine("[Sprachausgabe] " + text);
            return Task.CompletedTask;
        }
    }
}
