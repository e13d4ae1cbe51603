/*
 * Undoes companion templates made by this mod. Each female hero whose template id ends with SUFFIX
 * is pointed back at the template with the suffix removed. Its culture, origin id, equipment
 * templates, formation preference and hair, beard and tattoo tags are copied from that template
 * onto the hero's character.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using static Renvarix.Utility.Logger;
using static Renvarix.Utility.ReflectionTools;

namespace MixedGenderTroops
{
    internal class CompanionCreator
    {
        internal static readonly string SUFFIX = "__mtg_companion";

        internal static void Go(Game g, MixedGenderTroopsConfig config)
        {
            Indent("Cleaning up MGT companions");
            // Heroes without a template are skipped because the extension returns false on null;
            // ToList takes a snapshot before any template is reassigned.
            var companions = g.ObjectManager.GetObjectTypeList<Hero>()
                .Where((c) => c.IsFemale && c.Template.IsCompanionTemplateFromMod()).ToList();
            foreach (var c in companions)
            {
                // A template id wanderer_a__mtg_companion resolves to wanderer_a.
                var originalId = c.Template.StringId.Replace(SUFFIX, "");
                var template = g.ObjectManager.GetObject<CharacterObject>(originalId);
                Log($"Reverted {c.Name} from template {c.Template.StringId} to {template.StringId}");
                c.Template = template;
                Copy<BasicCharacterObject>(template, c.CharacterObject, "_culture");
                Copy(template, c.CharacterObject, "_originCharacterStringId");
                Copy(template, c.CharacterObject, "_battleEquipmentTemplate");
                Copy(template, c.CharacterObject, "_civilianEquipmentTemplate");
                Copy<BasicCharacterObject>(template, c.CharacterObject, "FormationPositionPreference");
                c.CharacterObject.BeardTags = template.BeardTags;
                c.CharacterObject.HairTags = template.HairTags;
                c.CharacterObject.TattooTags = template.TattooTags;
            }

            Undent("Cleanup done");
        }
    }
}
