// Stand-in for the game's Remix options: settings bound by key, the registry of option
// interfaces by mod id, and the page elements, which only keep what they are given.
using System.Collections.Generic;
using Menu.Remix.MixedUI;
using UnityEngine;

public class Configurable<T>
{
    public readonly string key;
    public T Value;

    public Configurable(string key, T defaultValue)
    {
        this.key = key;
        Value = defaultValue;
    }
}

public class OptionInterface
{
    public readonly ConfigHolder config = new ConfigHolder();
    public OpTab[] Tabs;

    public virtual void Initialize()
    {
    }

    public class ConfigHolder
    {
        public Configurable<T> Bind<T>(string key, T defaultValue) => new Configurable<T>(key, defaultValue);
    }
}

public static class MachineConnector
{
    private static readonly Dictionary<string, OptionInterface> registered = new Dictionary<string, OptionInterface>();

    public static void SetRegisteredOI(string modID, OptionInterface oi) => registered[modID] = oi;

    // The host opens the options page of a mod through this.
    public static OptionInterface GetRegisteredOI(string modID) => registered[modID];
}

namespace Menu.Remix.MixedUI
{
    public class UIelement
    {
        public string description;
    }

    public class OpTab
    {
        public readonly string name;
        public readonly List<UIelement> items = new List<UIelement>();

        public OpTab(OptionInterface owner, string name)
        {
            this.name = name;
        }

        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class OpCheckBox : UIelement
    {
        public readonly Configurable<bool> cfg;

        public OpCheckBox(Configurable<bool> config, Vector2 pos)
        {
            cfg = config;
        }
    }

    public class OpLabel : UIelement
    {
        public readonly string text;

        public OpLabel(float posX, float posY, string text, bool bigText)
        {
            this.text = text;
        }
    }
}
