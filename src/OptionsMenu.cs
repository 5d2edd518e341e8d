/*
 * Defines the options screen as a Remix option interface. Its constructor binds three boolean
 * configurables, each defaulting to false, into static fields that Hooks reads on a player's first
 * Saint tick. Those fields stay null until the constructor has run. Initialize builds one tab with
 * a checkbox and a matching label for each option.
 */
using Menu.Remix.MixedUI;
using UnityEngine;

namespace MouseSaint
{
    public class OptionsMenu : OptionInterface
    {
        /// <summary>
        /// These are static so Hooks can read them without an instance; constructing another
        /// OptionsMenu would rebind them.
        /// </summary>
        public static Configurable<bool> config_SniperSound;
        public static Configurable<bool> config_InstantPop;
        public static Configurable<bool> config_InfiniteGodTime;

        public OptionsMenu(MouseSaintPlugin plugin)
        {
            // The string keys identify each value in the stored config, so renaming a key loses
            // the setting the player saved under it.
            config_SniperSound = this.config.Bind<bool>("Mousesaint_sniper_sound", false);
            config_InstantPop = this.config.Bind<bool>("Mousesaint_instant_pop", false);
            config_InfiniteGodTime = this.config.Bind<bool>("Mousesaint_infinite_god_time", false);
        }

        public override void Initialize()
        {
            OpTab useroptions = new OpTab(this, "Main Page"); // basic constructor for OpTabs, first argument is a reference to this menu class, and the second is the name of the Tab
            Tabs = new OpTab[] { useroptions }; // Give the created Tabs to the Options Menu
            // Checkboxes sit at x 225 and labels at x 275, with the rows stepping down by 40 from
            // y 340.
            useroptions.AddItems(
                new OpCheckBox(config_SniperSound, new Vector2(225f, 340f)) { description = "Replaces ascension sound with sniper rifle firing (kind of loud)" },
                new OpLabel(275f, 340f, "Sniper Sound", false) { description = "Replaces ascension sound with sniper rifle firing (kind of loud)" },
                new OpCheckBox(config_InstantPop, new Vector2(225f, 300f)) { description = "Removes chargeup time of ascension" },
                new OpLabel(275f, 300f, "Instant Pop", false) { description = "Removes chargeup time of ascension" },
                new OpCheckBox(config_InfiniteGodTime, new Vector2(225f, 260f)) { description = "Removes ascension cooldown" },
                new OpLabel(275f, 260f, "Infinite God Time", false) { description = "Removes ascension cooldown" }
                );
        }  
    }
}
