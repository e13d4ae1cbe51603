/*
 * Backs the options screen. The constructor loads the config and copies every [Mapped] property
 * into the same-named property here by reflection. It also builds the naming and culture binding
 * lists, turning fractional ratios into whole percents. ExecuteDone reverses this: it copies
 * mapped values back, converts percents to fractions, saves the file and pops the screen.
 * ExecuteCancel pops the screen without saving, so even a naming choice made here is not written.
 * The naming option is not mapped; CurrentNamingOption writes it to the config directly and each
 * NamingOptionVM calls it when picked.
 */
using System;
using System.Linq;
using System.Reflection;
using Renvarix.Utility;
using TaleWorlds.Core;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace MixedGenderTroops
{
    public static class NamingOptionStringifier
    {
        /// <summary>
        /// Values outside the three named cases give "Unknown " followed by the value.
        /// </summary>
        public static string ToString(NamingOption value)
        {
            switch (value)
            {
                case NamingOption.Genderize: return "Genderize where possible";
                case NamingOption.AddSuffix: return "Add (F) at the end";
                case NamingOption.Untouched: return "Leave as-is";
            }

            return "Unknown " + value;
        }
    }
    internal class OptionsViewModel : ViewModel
    {
        private readonly MixedGenderTroopsConfig _config;

        public OptionsViewModel()
        {
            _config = MixedGenderTroopsConfig.LoadFromFile();
            var ps = _config.GetType().GetProperties();
            // Only [Mapped] properties are copied, and a name with no match in the config is
            // skipped. Matching properties must share a type because values are set without
            // conversion.
            var thisProps = GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(MappedAttribute)));
            foreach (var thisProp in thisProps)
            {
                var p = ps.FirstOrDefault(x => x.Name == thisProp.Name);
                if (p == null) continue;
                thisProp.SetValue(this, p.GetValue(_config));
            }
            
            _namingOptionsList = new MBBindingList<NamingOptionVM>();
            // Builds one entry per enum value, with only the one matching the config checked.
            foreach (var naming in (NamingOption[]) Enum.GetValues(typeof(NamingOption)))
                _namingOptionsList.Add(new NamingOptionVM(this, naming, _config.NamingOption == naming));

            // This equals the config's value, so the setter returns early, which is why the text
            // is set directly on the next line.
            CurrentNamingOption = _config.NamingOption;
            CurrentNamingOptionText = NamingOptionStringifier.ToString(_config.NamingOption);

            var cultures = _config.KnownCulturesList;
            // RemoveEmptyEntries makes a stored list such as ";;" come back empty, and the default
            // culture list is then shown instead. The KnownCultures string itself is not changed
            // here.
            if (cultures.Length == 0)
            {
                var def = new MixedGenderTroopsConfig();
                cultures = def.KnownCulturesList;
                Logger.Log($"Config has invalid/empty known cultures '{_config.KnownCultures}', defaulting to '{def.KnownCultures}'");
            }
            
            _cultureList = new MBBindingList<CultureVM>();
            foreach (var culture in cultures)
            {
                var setting = _config.CultureSettings.FirstOrDefault(c => c.Culture == culture);
                // Cultures without a setting show 0%. A stored 0.5 shows 50 and 0.333 shows 33, so
                // ratios are held in whole percents from here on.
                _cultureList.Add(new CultureVM(culture, (int)Math.Round((setting?.Ratio ?? 0) * 100)));
            }
            
            // Same conversion for both global sliders. These values are not [Mapped] because the
            // config keeps doubles, so ExecuteDone converts them back.
            _femaleRatioAsInt = (int)Math.Round(_config.FemaleRatio * 100);
            _femaleCompanionsRatioAsInt = (int)Math.Round(_config.CompanionFemaleRatio * 100);
            RefreshValues();
        }

        private void ExecuteDone()
        {
            var ps = _config.GetType().GetProperties();
            var thisProps = GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(MappedAttribute)));
            foreach (var thisProp in thisProps)
            {
                var p = ps.FirstOrDefault(x => x.Name == thisProp.Name);
                if (p == null)
                {
                    continue;
                }

                // Mapped values go back first, then the culture and ratio conversions. The file is
                // saved only after all of them are applied.
                p.SetValue(_config, thisProp.GetValue(this));
            }

            foreach (var cultureVm in CultureList)
            {
                // Every listed culture is written back, which creates settings for any that had
                // none. For example, 37 becomes 0.37.
                _config.CultureSettings.AddOrUpdate(cultureVm.Value, cultureVm.FemaleRatio /100.0);
            }

            _config.FemaleRatio = _femaleRatioAsInt / 100.0;
            _config.CompanionFemaleRatio = _femaleCompanionsRatioAsInt / 100.0;
            _config.Save();
            ScreenManager.PopScreen();
        }

        private void ExecuteCancel()
        {
            ScreenManager.PopScreen();
        }

        [Mapped]
        [DataSourceProperty]
        public bool Uninstall { get; set; }

        private bool _createMixedParties;
        
        [Mapped]
        [DataSourceProperty]
        public bool CreateMixedParties
        {
            get => _createMixedParties;
            set
            {
                _createMixedParties = value;
                OnPropertyChanged("CreateMixedParties");
            }
        }
        
        private int _femaleRatioAsInt;

        /// <summary>
        /// Recomputed on each read, and the FemaleRatio setter raises its change so the label
        /// follows the slider.
        /// </summary>
        public string FemaleRatioAsString => FemaleRatio.ToString() + " %";
        
        [DataSourceProperty]
        public int FemaleRatio
        {
            get => _femaleRatioAsInt;
            set
            {
                // An unchanged value raises no notifications.
                if (value == _femaleRatioAsInt) return;
                _femaleRatioAsInt = value;
                OnPropertyChanged("FemaleRatio");
                OnPropertyChanged("FemaleRatioAsString");
            }
        }

        [Mapped]
        [DataSourceProperty]
        public bool HideHelmet { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool RemoveBaldness { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool DoInfantry { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool DoArchers { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool DoCavalry { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool DoCavalryArchers { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool DoNotables { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool DoMerchants { get; set; }
        [Mapped]
        [DataSourceProperty]
        public bool DoLords { get; set; }

        private bool _doCompanions;
        
        [Mapped]
        [DataSourceProperty]
        public bool DoCompanions
        {
            get => _doCompanions;
            set
            {
                _doCompanions = value;
                OnPropertyChanged("DoCompanions");
            }
        }

        private int _femaleCompanionsRatioAsInt;

        public string FemaleCompanionsRatioAsString => FemaleCompanionsRatio.ToString() + " %";
        
        [DataSourceProperty]
        public int FemaleCompanionsRatio
        {
            get => _femaleCompanionsRatioAsInt;
            set
            {
                if (value == _femaleCompanionsRatioAsInt) return;
                _femaleCompanionsRatioAsInt = value;
                OnPropertyChanged("FemaleCompanionsRatio");
                OnPropertyChanged("FemaleCompanionsRatioAsString");
            }
        }

        private bool _doAllCultures;
        
        [Mapped]
        [DataSourceProperty]
        public bool DoAllCultures
        {
            get => _doAllCultures;
            set
            {
                _doAllCultures = value;
                OnPropertyChanged("DoAllCultures");
            }
        }
        
        private MBBindingList<CultureVM> _cultureList;
        
        [DataSourceProperty]
        public MBBindingList<CultureVM> CultureList
        {
            get => _cultureList;
            set
            {
                if (value == _cultureList) return;
                _cultureList = value;
                OnPropertyChanged("CultureList");
            }
        }

        public string CurrentNamingOptionText { get; set; }

        /// <summary>
        /// Reads and writes the config's value rather than a field here. A choice lands in _config
        /// at once but reaches the file only through ExecuteDone's Save.
        /// </summary>
        public NamingOption CurrentNamingOption
        {
            get => _config.NamingOption;
            set
            {
                if (value == _config.NamingOption) return;
                _config.NamingOption = value;
                CurrentNamingOptionText = NamingOptionStringifier.ToString(value);
                // Only the chosen entry of the radio list stays checked.
                foreach (var naming in NamingOptionsList)
                    naming.IsSelected = naming.Value == value;
                // Only the text raises a change here, because each entry's IsSelected setter
                // notifies for itself.
                OnPropertyChanged("CurrentNamingOptionText");
            }
        }

        private MBBindingList<NamingOptionVM> _namingOptionsList;

        [DataSourceProperty]
        public MBBindingList<NamingOptionVM> NamingOptionsList
        {
            get => _namingOptionsList;
            set
            {
                if (value == _namingOptionsList) return;
                _namingOptionsList = value;
                OnPropertyChanged("NamingOptionsList");
            }
        }
    }

    internal class CultureVM : ViewModel
    {
        /// <summary>
        /// The ratio is a whole percent from 0 to 100, set on the field so no change notifications
        /// are raised.
        /// </summary>
        public CultureVM(string value, int ratio)
        {
            Value = value;
            _femaleRatioAsInt = ratio;
        }

        public string Value { get; set; }

        private int _femaleRatioAsInt;
        private bool _isSelected;

        public string FemaleRatioAsString => FemaleRatio.ToString() + " %";

        [DataSourceProperty]
        public int FemaleRatio
        {
            get => _femaleRatioAsInt;
            set
            {
                if (value == _femaleRatioAsInt) return;
                _femaleRatioAsInt = value;
                OnPropertyChanged("FemaleRatio");
                OnPropertyChanged("FemaleRatioAsString");
                // The checkbox state is derived from this value, so it is notified here too.
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Underscores in the id become spaces, e.g. "sea_raiders" gives "Apply to sea raiders".
        /// </summary>
        [DataSourceProperty] 
        public string Label => $"Apply to {Value.Replace("_", " ")}";

        [DataSourceProperty] 
        public bool IsSelected
        {
            // Checked only at 100%, so a ratio of 60 shows unchecked. Checking sets 100 and
            // unchecking sets 0 through FemaleRatio, which raises all three notifications.
            get => _femaleRatioAsInt > 99;
            set
            {
                // Compared with what the box shows, so a click always changes FemaleRatio.
                if (value == IsSelected) return;
                _isSelected = value;
                FemaleRatio = value ? 100 : 0;
            }
        }
    }

    internal class NamingOptionVM : ViewModel
    {
        /// <summary>
        /// Held so a click can go through the parent, which updates every entry's selection.
        /// </summary>
        private OptionsViewModel parent;

        public NamingOptionVM(OptionsViewModel parentVm, NamingOption value, bool isSelected)
        {
            parent = parentVm;
            Value = value;
            Label = NamingOptionStringifier.ToString(value);
            _isSelected = isSelected;
        }

        public NamingOption Value { get; set; }
        
        [DataSourceProperty]
        public string Label { get; set; }

        private bool _isSelected;

        [DataSourceProperty]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Picking the option that is already current changes nothing, since the parent's setter
        /// returns early.
        /// </summary>
        public void ExecuteSelectNaming()
        {
            parent.CurrentNamingOption = Value;
        }
    }

    /// <summary>
    /// Marks view model properties whose values OptionsViewModel copies to and from the same-named
    /// config property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    class MappedAttribute : Attribute
    {
    }
}
