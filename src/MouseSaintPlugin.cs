/*
 * Serves as the BepInEx entry point. On enable it stores the logger, registers the sound and
 * applies the hooks, and it hooks OnModsInit to build and register the options menu once. On
 * disable it clears the logger and unregisters the sound.
 */
using BepInEx;

namespace MouseSaint
{
    [BepInPlugin("allaren.2", "Mouse controlled saint ascension", "0.1.0")]
    public sealed class MouseSaintPlugin : BaseUnityPlugin
    {
        public static BepInEx.Logging.ManualLogSource Logger
        {
            get;
            private set;
        }
        private OptionsMenu optionsMenuInstance;
        private bool initialized;

        public void OnEnable()
        {
            Logger = base.Logger;

            // The menu is built here rather than in OnEnable, after the original OnModsInit has
            // run.
            On.RainWorld.OnModsInit += this.RainWorld_OnModsInit;

            Enums.Sounds.RegisterValues();
            Hooks.Apply();
        }

        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig.Invoke(self);

            // The flag means only the first OnModsInit call creates and registers the menu.
            if (initialized) return;
            initialized = true;

            optionsMenuInstance = new OptionsMenu(this);

            // A registration failure is logged and swallowed, so mod initialisation carries on.
            try
            {
                MachineConnector.SetRegisteredOI("allaren.2", optionsMenuInstance);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.Log(string.Format("Remix Menu Template examples: Hook_OnModsInit options failed init error {0}{1}", optionsMenuInstance, e));
                Logger.LogError(e);
                Logger.LogMessage("WHOOPS");
            }
        }

        public void OnDisable()
        {
            Logger = null;
            Enums.Sounds.UnregisterValues();
        }
    }
}
