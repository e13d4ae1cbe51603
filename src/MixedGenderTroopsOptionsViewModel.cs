/*
 * Backs the options screen, binding each setting to Gauntlet through DataSourceProperty members.
 * The constructor loads the saved config, builds the naming-option and culture lists, and turns
 * stored fractions into whole percentages for the sliders. Boolean toggles and the naming option
 * write straight into the loaded config. The global and per-culture ratios are held as integers
 * and only converted back and saved in ExecuteDone. ExecuteCancel leaves without saving.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace MixedGenderTroops
{
    internal class MixedGenderTroopsOptionsViewModel : TaleWorlds.Library.ViewModel
    {
        /// <summary>
        /// Loaded once in the constructor; every toggle reads and writes this object directly.
        /// </summary>
        private readonly MixedGenderTroopsConfig _config;
        /// <summary>
        /// The global female ratio as a whole percentage in the range 0 to 100, kept apart from the
        /// config until Done.
        /// </summary>
        private int _femaleRatioAsInt;
        private TaleWorlds.Library.MBBindingList<CultureVM> _cultureList;
        private TaleWorlds.Library.MBBindingList<NamingOptionVM> _namingOptionsList;
        /// <summary>
        /// Building the lists here means the view has all its data before RefreshValues runs at the
        /// end.
        /// </summary>
        public MixedGenderTroopsOptionsViewModel()
        {
            _config = MixedGenderTroopsConfig.LoadFromFile();

            _namingOptionsList = new TaleWorlds.Library.MBBindingList<NamingOptionVM>();
            // Adds one entry per NamingOption value and marks the one that matches the saved
            // config as selected.
            foreach (NamingOption namingOption in Enum.GetValues(typeof(NamingOption)))
            {
                _namingOptionsList.Add(new NamingOptionVM(this, namingOption, _config.NamingOption == namingOption));
            }
            // The setter returns early when the value already equals the config, so the label text
            // is set directly on the next line.
            CurrentNamingOption = _config.NamingOption;
            CurrentNamingOptionText = NamingOptionStringifier.ToString(_config.NamingOption);

            var cultures = _config.KnownCulturesList;
            // An empty culture list falls back to the cultures of a fresh default config and logs
            // the substitution.
            if (cultures.Length == 0)
            {
                var defaultConfig = new MixedGenderTroopsConfig();
                cultures = defaultConfig.KnownCulturesList;
                Logger.Log($"Config has invalid/empty known cultures '{_config.KnownCultures}', defaulting to '{defaultConfig.KnownCultures}'");
            }
            _cultureList = new TaleWorlds.Library.MBBindingList<CultureVM>();
            foreach (var cultureString in cultures)
            {
                // A culture with no saved settings entry gets a ratio of 0.
                var cs = _config.CultureSettings.FirstOrDefault(c => c.Culture == cultureString);
                // Stored fractions become slider percentages, for example a ratio of 0.35 rounds
                // to 35.
                _cultureList.Add(new CultureVM(cultureString, (int)Math.Round((cs?.Ratio ?? 0) * 100)));
            }
            // For example a saved FemaleRatio of 0.5 becomes 50.
            _femaleRatioAsInt = (int)Math.Round(_config.FemaleRatio * 100);
            this.RefreshValues();
        }
        /// <summary>
        /// Converts the sliders back into fractions before saving, so a culture at 35 is stored as
        /// 0.35 and a global value of 50 as 0.5. It then writes the config to disk and closes the
        /// screen.
        /// </summary>
        private void ExecuteDone()
        {
            foreach (var culture in CultureList)
            {
                // AddOrUpdate keeps one settings entry per culture instead of adding duplicates on
                // repeated saves.
                _config.CultureSettings.AddOrUpdate(culture.Value, culture.FemaleRatio / 100.0);
            }
            _config.FemaleRatio = _femaleRatioAsInt / 100.0;
            _config.Save();
            TaleWorlds.Engine.Screens.ScreenManager.PopScreen();
        }
        /// <summary>
        /// Closes without calling Save. Toggles changed on screen have already been written into
        /// _config in memory, but nothing is persisted here.
        /// </summary>
        private void ExecuteCancel()
        {
            TaleWorlds.Engine.Screens.ScreenManager.PopScreen();
        }


        /// <summary>
        /// Like the toggles below, this writes straight into the config and raises a change only
        /// when the value actually differs.
        /// </summary>
        [TaleWorlds.Library.DataSourceProperty]
        public bool CreateMixedParties
        {
            get
            {
                return this._config.CreateMixedParties;
            }
            set
            {
                if (value == _config.CreateMixedParties)
                    return;
                _config.CreateMixedParties = value;
                base.OnPropertyChanged("CreateMixedParties");
            }
        }

        /// <summary>
        /// Changing the ratio also notifies FemaleRatioAsString, so the label beside the slider
        /// updates along with it.
        /// </summary>
        [TaleWorlds.Library.DataSourceProperty]
        public int FemaleRatio
        {
            get
            {
                return this._femaleRatioAsInt;
            }
            set
            {
                if (value == this._femaleRatioAsInt)
                    return;
                this._femaleRatioAsInt = value;
                base.OnPropertyChanged("FemaleRatio");
                base.OnPropertyChanged("FemaleRatioAsString");
            }
        }
        /// <summary>
        /// Formats the integer percentage for display, for example 40 becomes "40 %".
        /// </summary>
        public string FemaleRatioAsString
        {
            get
            {
                return FemaleRatio.ToString() + " %";
            }
        }

        [TaleWorlds.Library.DataSourceProperty]
        public bool HideHelmet
        {
            get
            {
                return this._config.HideHelmet;
            }
            set
            {
                if (value == _config.HideHelmet)
                    return;
                _config.HideHelmet = value;
                base.OnPropertyChanged("HideHelmet");
            }
        }

        /// <summary>
        /// Each Do* switch uses the same write-through pattern on the config field of the same
        /// name.
        /// </summary>
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoInfantry
        {
            get
            {
                return this._config.DoInfantry;
            }
            set
            {
                if (value == _config.DoInfantry)
                    return;
                _config.DoInfantry = value;
                base.OnPropertyChanged("DoInfantry");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoArchers
        {
            get
            {
                return this._config.DoArchers;
            }
            set
            {
                if (value == _config.DoArchers)
                    return;
                _config.DoArchers = value;
                base.OnPropertyChanged("DoArchers");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoCavalry
        {
            get
            {
                return this._config.DoCavalry;
            }
            set
            {
                if (value == _config.DoCavalry)
                    return;
                _config.DoCavalry = value;
                base.OnPropertyChanged("DoCavalry");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoCavalryArchers
        {
            get
            {
                return this._config.DoCavalryArchers;
            }
            set
            {
                if (value == _config.DoCavalryArchers)
                    return;
                _config.DoCavalryArchers = value;
                base.OnPropertyChanged("DoCavalryArchers");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoNotables
        {
            get
            {
                return this._config.DoNotables;
            }
            set
            {
                if (value == _config.DoNotables)
                    return;
                _config.DoNotables = value;
                base.OnPropertyChanged("DoNotables");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoMerchants
        {
            get
            {
                return this._config.DoMerchants;
            }
            set
            {
                if (value == _config.DoMerchants)
                    return;
                _config.DoMerchants = value;
                base.OnPropertyChanged("DoMerchants");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoCompanions
        {
            get
            {
                return this._config.DoCompanions;
            }
            set
            {
                if (value == _config.DoCompanions)
                    return;
                _config.DoCompanions = value;
                base.OnPropertyChanged("DoCompanions");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoLords
        {
            get
            {
                return this._config.DoLords;
            }
            set
            {
                if (value == _config.DoLords)
                    return;
                _config.DoLords = value;
                base.OnPropertyChanged("DoLords");
            }
        }
        [TaleWorlds.Library.DataSourceProperty]
        public bool DoAllCultures
        {
            get
            {
                return this._config.DoAllCultures;
            }
            set
            {
                if (value == _config.DoAllCultures)
                    return;
                _config.DoAllCultures = value;
                base.OnPropertyChanged("DoAllCultures");
            }
        }
        /// <summary>
        /// The entries hold integer percentages that ExecuteDone reads back when saving.
        /// </summary>
        [TaleWorlds.Library.DataSourceProperty]
        public TaleWorlds.Library.MBBindingList<CultureVM> CultureList
        {
            get
            {
                return this._cultureList;
            }
            set
            {
                if (value == this._cultureList)
                    return;
                this._cultureList = value;
                base.OnPropertyChanged("CultureList");
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification of its own; CurrentNamingOption raises
        /// the notification for it.
        /// </summary>
        public string CurrentNamingOptionText { get; set; }
        /// <summary>
        /// Setting a new option updates the config and the label text, and raises a change only for
        /// the text.
        /// </summary>
        public NamingOption CurrentNamingOption
        {
            get
            {
                return _config.NamingOption;
            }
            set
            {
                if (value == _config.NamingOption)
                    return;
                _config.NamingOption = value;
                CurrentNamingOptionText = NamingOptionStringifier.ToString(value);
                base.OnPropertyChanged("CurrentNamingOptionText");
            }
        }
        /// <summary>
        /// Built once in the constructor with one entry per enum value.
        /// </summary>
        [TaleWorlds.Library.DataSourceProperty]
        public TaleWorlds.Library.MBBindingList<NamingOptionVM> NamingOptionsList
        {
            get
            {
                return this._namingOptionsList;
            }
            set
            {
                if (value == this._namingOptionsList)
                    return;
                this._namingOptionsList = value;
                base.OnPropertyChanged("NamingOptionsList");
            }
        }

        /// <summary>
        /// Like the other toggles, this is only persisted when ExecuteDone saves the config.
        /// </summary>
        [TaleWorlds.Library.DataSourceProperty]
        public bool Uninstall
        {
            get
            {
                return this._config.Uninstall;
            }
            set
            {
                if (value == _config.Uninstall)
                    return;
                _config.Uninstall = value;
                base.OnPropertyChanged("Uninstall");
            }
        }

    }
}
