/*
 * Opens a full-screen options page. On initialization it creates the view model, loads the
 * "MixedGenderTroopsConfigScreen" movie bound to it in a new Gauntlet layer with input restricted,
 * and adds the layer. On finalization it removes that layer and drops both references.
 */
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;

namespace MixedGenderTroops.Config
{
    internal class OptionsScreen : ScreenBase
    {
        private GauntletLayer _gauntletLayer;
        private OptionsViewModel _viewModel;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _viewModel = new OptionsViewModel();
            _gauntletLayer = new GauntletLayer(1);
            _gauntletLayer.LoadMovie("MixedGenderTroopsConfigScreen", _viewModel);
            _gauntletLayer.InputRestrictions.SetInputRestrictions(true);
            AddLayer(_gauntletLayer);
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();
            RemoveLayer(_gauntletLayer);
            _gauntletLayer = null;
            _viewModel = null;
        }
    }
}
