/*
 * Makes head armor invisible: every HeadArmor item except "empire_crown" has its multimesh's
 * meshes cleared, and its hair and beard cover types set to None through reflection, so hair and
 * beards show under it.
 */
using System;
using System.Linq;
using System.Reflection;
using Renvarix.Utility;
using TaleWorlds.Core;
using TaleWorlds.Engine;

namespace MixedGenderTroops
{
  internal static class HelmetHider
  {
    private static readonly PropertyInfo hairCoverTypeProperty = ReflectionTools.GetProperty<ArmorComponent>("HairCoverType");
    private static readonly PropertyInfo beardCoverTypeProperty = ReflectionTools.GetProperty<ArmorComponent>("BeardCoverType");

    internal static void HideHelmets(Game g)
    {
      foreach (var helmet in g.ObjectManager.GetObjectTypeList<ItemObject>().Where(i => i.ItemType == ItemObject.ItemTypeEnum.HeadArmor))
      {
        // A failure on one helmet is logged with its id and the loop continues with the rest.
        try
        {
          HideHelmet(helmet);
        }
        catch (Exception e)
        {
          Logger.Log("Unable to hide mesh of helmet '" + helmet?.StringId + "', " + e.Message);
        }
      }
    }

    internal static void HideHelmet(ItemObject i)
    {
      if (i.StringId == "empire_crown")
      {
        return;
      }

      MetaMesh.GetMultiMesh(i.MultiMeshName, out MetaMesh mesh);

      mesh.ClearMeshes();

      // Set through reflection via the PropertyInfo fields looked up once at class initialization.
      hairCoverTypeProperty.SetValue(i.ArmorComponent, ArmorComponent.HairCoverTypes.None);
      beardCoverTypeProperty.SetValue(i.ArmorComponent, ArmorComponent.BeardCoverTypes.None);
    }
  }
}
