/*
 * Adds an entry to the MBOptionScreen menu whose only option is a checkbox that acts as a button:
 * setting it to true runs the static OnClick action, which Boot sets to push a new OptionsScreen.
 * Boot must run before the checkbox is clicked, since OnClick.Invoke throws while OnClick is null.
 */
using MBOptionScreen.Attributes;
using MBOptionScreen.Attributes.v2;
using MBOptionScreen.Settings;
using System;
using System.Xml.Serialization;
using TaleWorlds.Engine.Screens;

namespace MixedGenderTroops.Config
{
    public class SettingsEntry : AttributeSettings<SettingsEntry>
    {
        public override string ModName => "Mixed Gender Troops";
        public override string ModuleFolderName => "MixedGenderTroops";

        [XmlElement]
        public override string Id { get; set; } = "MixedGenderTroops";

        [XmlIgnore]
        internal static Action OnClick { get; set; }

        // Options
        [SettingPropertyBool("Click this to open the settings", RequireRestart = false)]
        [SettingPropertyGroup("Options", -1, false)]
        public bool ClickToShowOptions
        {
            // The getter always reads false, so the box never stays ticked and each click sets
            // true again.
            get => false;
            set
            {
                if (value)
                {
                    OnClick.Invoke();
                }
            }
        }

        // Boot
        internal static void Boot()
        {
            OnClick = () => ScreenManager.PushScreen(new OptionsScreen());
        }
    }
}
