// Stand-in for RiskOfOptions, the in-game options menu: it keeps the options and the mod icon it is given.
// Each option holds its ConfigEntry; the menu changes a setting by setting the entry's Value.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static readonly List<BaseOption> Options = new List<BaseOption>();
        public static Sprite ModIcon { get; private set; }
        public static void AddOption(BaseOption option) => Options.Add(option);
        public static void SetModIcon(Sprite icon) => ModIcon = icon;
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class BaseOptionConfig
    {
        public delegate bool IsDisabledDelegate();
        public bool restartRequired;
        public IsDisabledDelegate checkIfDisabled;
    }
    public class CheckBoxConfig : BaseOptionConfig { }
    public class SliderConfig : BaseOptionConfig
    {
        public float min = 0f;
        public float max = 100f;
        public string FormatString = "{0:0}%";
    }
    public class IntSliderConfig : BaseOptionConfig
    {
        public int min = 0;
        public int max = 100;
    }
    public class InputFieldConfig : BaseOptionConfig { }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        public ConfigEntryBase ConfigEntry { get; }
        public BaseOptionConfig Config { get; }
        protected BaseOption(ConfigEntryBase entry, BaseOptionConfig config) { ConfigEntry = entry; Config = config; }
        /// <summary>Whether the menu greys the option out, as its config's checkIfDisabled says.</summary>
        public bool IsDisabled => Config.checkIfDisabled != null && Config.checkIfDisabled();
    }
    public class CheckBoxOption : BaseOption { public CheckBoxOption(ConfigEntry<bool> entry, CheckBoxConfig config) : base(entry, config) { } }
    public class SliderOption : BaseOption { public SliderOption(ConfigEntry<float> entry, SliderConfig config) : base(entry, config) { } }
    public class IntSliderOption : BaseOption { public IntSliderOption(ConfigEntry<int> entry, IntSliderConfig config) : base(entry, config) { } }
    public class StringInputFieldOption : BaseOption { public StringInputFieldOption(ConfigEntry<string> entry, InputFieldConfig config) : base(entry, config) { } }
}
