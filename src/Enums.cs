/*
 * Holds the custom sniper sound ID used by the ascension hook; the plugin registers it on enable
 * and unregisters it on disable.
 */
namespace MouseSaint
{
    class Enums
    {
        public class Sounds
        {
            public static SoundID snipersound = new SoundID("snipersound", true);
            public static void RegisterValues()
            {
                snipersound = new SoundID("snipersound", true);
            }

            public static void UnregisterValues()
            {
                snipersound?.Unregister();
            }
        }
    }
}
