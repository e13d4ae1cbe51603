/*
 * Holds the mod's settings, read from and written to the config file through Serializer at
 * PathProvider.ConfigFilePath. LoadFromFile is the entry point. When nothing could be read, it
 * creates and saves a default config; otherwise it runs Upgrade, which fills empty culture
 * settings and rewrites the file. Semicolon-separated strings are stored as they are and split on
 * demand by the XmlIgnore list properties. ShouldDoCulture and RatioForCharacterCulture answer
 * per-culture questions, and DoAllCultures short-circuits both to the global settings.
 * CultureSettings is a list keyed by culture id, and AddOrUpdate keeps it free of duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;


namespace MixedGenderTroops
{
    [Serializable]
    public class MixedGenderTroopsConfig
    {
        /// <summary>
        /// Derived from TargetUnits and left out of the file. Empty entries are dropped, so the
        /// default ";" gives an empty array, and a null TargetUnits gives null.
        /// </summary>
        [XmlIgnore]
        public string[] TargetUnitsList => TargetUnits?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        [XmlIgnore]
        public string[] ExcludedUnitsList => ExcludedUnits?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        [XmlIgnore]
        public string[] KnownCulturesList => KnownCultures?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Replaces any existing CultureSettings with one entry per given culture, each at a 0.5
        /// ratio, so earlier per-culture ratios are lost.
        /// </summary>
        public void CreateCultureSettingsFromKnownCultures(string[] knownCultures)
        {
            CultureSettings = new CultureSettings();
            foreach (var knownCulture in knownCultures)
            {
                CultureSettings.AddOrUpdate(knownCulture, 0.5);
            }
        }

        public bool Uninstall { get; set; }
        public bool CreateMixedParties { get; set; } = true;
        /// <summary>
        /// Female share as a fraction from 0 to 1, which the options screen shows as a whole
        /// percent.
        /// </summary>
        public double FemaleRatio { get; set; } = 0.5;
        public NamingOption NamingOption { get; set; } = NamingOption.Genderize;
        public bool DoInfantry { get; set; } = true;
        public bool DoArchers { get; set; } = true;
        public bool DoCavalry { get; set; } = true;
        public bool DoCavalryArchers { get; set; } = true;
        public bool DoNotables { get; set; }
        public bool DoMerchants { get; set; }
        public bool DoLords { get; set; }
        public bool DoCompanions { get; set; }
        public double CompanionFemaleRatio { get; set; } = 0.5;
        public bool HideHelmet { get; set; } = true;
        public bool RemoveBaldness { get; set; } = true;
        public bool DoAllCultures { get; set; } = true;
        public string TargetUnits { get; set; } = ";";
        public string ExcludedUnits { get; set; } = ";";
        /// <summary>
        /// Culture ids, separated by semicolons, that seed CultureSettings when none exist.
        /// </summary>
        public string KnownCultures { get; set; } = "battania;vlandia;aserai;empire;sturgia;khuzait;looters;sea_raiders;mountain_bandits;forest_bandits;desert_bandits;steppe_bandits;darshi;nord;vakken;neutral_culture";
        public CultureSettings CultureSettings { get; set; }

        /// <summary>
        /// The file's DoCompanions while Mixed Gender Companions turns it off in memory.
        /// </summary>
        private bool userDoCompanions;
        
        /// <summary>
        /// DoCompanions is written as the file had it unless it was switched on since.
        /// </summary>
        public void Save()
        {
            // The in-memory value is restored after writing, so an override made at load time
            // still holds for the running game.
            var doCompanions = DoCompanions;
            DoCompanions |= userDoCompanions;
            Serializer.Serialize(PathProvider.ConfigFilePath, this);
            DoCompanions = doCompanions;
        }

        public bool ShouldDoCulture(string culture)
        {
            // With DoAllCultures set, every culture is handled and per-culture ratios are ignored.
            if (DoAllCultures)
            {
                return true;
            }

            var cs = CultureSettings.FirstOrDefault(c => c.Culture == culture);
            if (cs == null)
            {
                return false;
            }

            // A culture counts as enabled only above a 1% ratio: 0.01 gives false and 0.02 gives
            // true. Cultures without a setting are off.
            return cs.Ratio > 0.01;
        }

        public double RatioForCharacterCulture(CharacterObject character)
        {
            if (DoAllCultures)
            {
                // When mixed parties are off, every affected unit gets ratio 1 rather than
                // FemaleRatio.
                return CreateMixedParties ? FemaleRatio : 1;
            }

            var culture = character.Culture?.StringId;
            if (culture == null)
            {
                Logger.LogError($"Trying to get ratio for character {character.StringId} with null culture, shouldn't happen");
                return FemaleRatio;
            }

            // A culture missing from CultureSettings falls back to the global FemaleRatio. Unlike
            // the DoAllCultures branch, this branch does not consult CreateMixedParties.
            return CultureSettings.FirstOrDefault(c => c.Culture == culture)?.Ratio ?? FemaleRatio;
        }

        public void Upgrade()
        {
            // Fills settings for files that have none, then saves even when nothing changed, so
            // the file is rewritten on every load that reaches this method.
            if (CultureSettings == null || CultureSettings.Count == 0)
            {
                CreateCultureSettingsFromKnownCultures(KnownCulturesList);
            }
            Save();
        }

        public static MixedGenderTroopsConfig LoadFromFile()
        {
            var cfg = Serializer.Deserialize<MixedGenderTroopsConfig>(PathProvider.ConfigFilePath);
            // A null result means no config could be read, so a fresh default is built with 0.5
            // for every known culture and written out at once.
            if (cfg == null)
            {
                cfg = new MixedGenderTroopsConfig();
                cfg.CreateCultureSettingsFromKnownCultures(cfg.KnownCulturesList);
                cfg.Save();
            }
            else
            {
                cfg.Upgrade();
            }

            // Applied after saving, and kept out of later saves, so the override stays in memory
            // only and the file keeps the user's DoCompanions value.
            if (Core.HAS_MGP)
            {
                cfg.userDoCompanions = cfg.DoCompanions;
                cfg.DoCompanions = false;
                Logger.Log("Mixed Gender Companions detected, turning DoCompanions off in Mixed Gender Troops");
            }
                
            return cfg;
        }

        /// <summary>
        /// Replaces the stored culture list outright. Settings already present keep their ratio,
        /// and only unseen cultures are added, at 0, which ShouldDoCulture treats as off. Settings
        /// for cultures dropped from the list stay in CultureSettings.
        /// </summary>
        internal void UpdateKnownCultures(IEnumerable<string> cultures)
        {
            KnownCultures = string.Join(";", cultures);
            foreach (var culture in cultures)
            {
                if (CultureSettings.Any(cs => cs.Culture == culture)) continue;
                CultureSettings.AddOrUpdate(culture, 0);
            }
            Save();
        }

        /// <summary>
        /// Yields "Name = value" for every public property without XmlIgnore, e.g. "FemaleRatio =
        /// 0.5". CultureSettings prints through its own ToString on the indented lines that follow.
        /// </summary>
        public IEnumerable<string> ToLines()
        {
            var props = GetType().GetProperties();
            foreach (var p in props)
            {
                if (p.GetCustomAttribute(typeof(XmlIgnoreAttribute)) == null)
                {
                    var v = p.GetValue(this);
                    yield return string.Format("{0} = {1}", p.Name, v);
                }
            }
        }
    }

    [Serializable]
    public class CultureSettings : List<CultureSetting>
    {
        /// <summary>
        /// Matches by exact culture id and adds a setting when none matches. It always overwrites
        /// the ratio and returns the instance stored in the list.
        /// </summary>
        public CultureSetting AddOrUpdate(string c, double r)
        {
            var setting = Find(cs => cs.Culture == c);
            if (setting == null)
            {
                setting = new CultureSetting {Culture = c};
                Add(setting);
            }
            setting.Ratio = r;
            return setting;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // The leading newline puts the entries below "CultureSettings =" in ToLines output,
            // and TrimEnd with no characters strips the final newline.
            sb.AppendLine();
            foreach (var setting in this)
            {
                sb.AppendLine(string.Format("    {0}", setting));
            }
            return sb.ToString().TrimEnd(Array.Empty<char>());
        }
    }

    [Serializable]
    public class CultureSetting
    {
        /// <summary>
        /// Both values are written as XML attributes of each setting element.
        /// </summary>
        [XmlAttribute]
        public string Culture { get; set; }
        [XmlAttribute]
        public double Ratio { get; set; } = 0.5;

        public override string ToString()
        {
            return string.Format("Culture = {0}, Ratio = {1}", Culture, Ratio);
        }
    }
}
