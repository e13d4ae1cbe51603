/*
 * Shows the options menu as its own screen. On initialize it creates an OptionsViewModel, binds it
 * to the MixedGenderTroopsConfigScreen movie on a new Gauntlet layer, and adds that layer to the
 * screen. On finalize it removes the layer and clears both references.
 */
using TaleWorlds.Library;
using TaleWorlds.Core;
using TaleWorlds.Engine.Screens;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;

namespace MixedGenderTroops.Config
{
    internal class MixedGenderTroopsScreen : ScreenBase
    {
        private GauntletLayer _gauntletLayer;
        private OptionsViewModel _viewModel;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _viewModel = new OptionsViewModel();
            _gauntletLayer = new GauntletLayer(1);
            _gauntletLayer.LoadMovie("MixedGenderTroopsConfigScreen", _viewModel);
            // Applies the layer's default input restrictions so the movie can receive input while
            // the screen is up.
            _gauntletLayer.InputRestrictions.SetInputRestrictions();
            this.AddLayer(_gauntletLayer);
        }
        protected override void OnFinalize()
        {
            base.OnFinalize();
            this.RemoveLayer(_gauntletLayer);
            _gauntletLayer = null;
            _viewModel = null;
        }

    }
}
