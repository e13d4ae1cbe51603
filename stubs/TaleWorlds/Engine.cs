// Stand-in for the game's TaleWorlds.Engine, its screens and Gauntlet UI, and TaleWorlds.MountAndBlade:
// only what the mod calls. Nothing is drawn: a screen stack, meshes by name, and a movie that binds its
// prefab to a view model, which the host (the example or a test) works as a player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public class MetaMesh
    {
        private static readonly Dictionary<string, MetaMesh> MultiMeshes = new Dictionary<string, MetaMesh>();
        private readonly List<string> _meshes;

        internal MetaMesh(string multiMeshName, params string[] meshes)
        {
            _meshes = meshes.ToList();
            MultiMeshes[multiMeshName] = this;
        }

        internal int MeshCount => _meshes.Count;

        /// <summary>Null where no multi-mesh has that name.</summary>
        public static void GetMultiMesh(string multiMeshName, out MetaMesh mesh) => MultiMeshes.TryGetValue(multiMeshName, out mesh);

        public void ClearMeshes() => _meshes.Clear();
    }
}

namespace TaleWorlds.Engine.Screens
{
    public class InputRestrictions
    {
        public bool IsMouseVisible { get; private set; }

        public void SetInputRestrictions(bool isMouseVisible = true) => IsMouseVisible = isMouseVisible;
    }

    public abstract class ScreenLayer
    {
        public InputRestrictions InputRestrictions { get; } = new InputRestrictions();
    }

    public abstract class ScreenBase
    {
        internal List<ScreenLayer> Layers { get; } = new List<ScreenLayer>();

        protected internal virtual void OnInitialize() { }

        protected internal virtual void OnFinalize() { }

        public void AddLayer(ScreenLayer layer) => Layers.Add(layer);

        public void RemoveLayer(ScreenLayer layer) => Layers.Remove(layer);
    }

    public static class ScreenManager
    {
        private static readonly Stack<ScreenBase> Screens = new Stack<ScreenBase>();

        internal static ScreenBase TopScreen => Screens.Count > 0 ? Screens.Peek() : null;

        public static void PushScreen(ScreenBase screen)
        {
            Screens.Push(screen);
            screen.OnInitialize();
        }

        public static void PopScreen() => Screens.Pop().OnFinalize();
    }
}

namespace TaleWorlds.Engine.GauntletUI
{
    public class GauntletLayer : ScreenLayer
    {
        internal List<GauntletMovie> Movies { get; } = new List<GauntletMovie>();

        public GauntletLayer(int localOrder) { }

        /// <summary>Loads GUI/Prefabs/&lt;movieName&gt;.xml from a module under the game's Modules folder;
        /// throws where no module has it.</summary>
        public IGauntletMovie LoadMovie(string movieName, ViewModel dataSource)
        {
            var prefab = Directory.GetDirectories(Path.Combine(BasePath.Name, "Modules"))
                .Select(m => Path.Combine(m, "GUI", "Prefabs", movieName + ".xml"))
                .FirstOrDefault(File.Exists);
            if (prefab == null)
                throw new FileNotFoundException("No loaded module has the movie " + movieName);
            var movie = new GauntletMovie(XDocument.Load(prefab).Root, dataSource);
            Movies.Add(movie);
            return movie;
        }
    }
}

namespace TaleWorlds.GauntletUI.Data
{
    public interface IGauntletMovie
    {
        ViewModel DataSource { get; }
    }

    /// <summary>
    /// Works the prefab's bindings as a player would through the UI. A path names a data-source member,
    /// through lists by index: "FemaleRatio", "CultureList/2/FemaleRatio". Only what the prefab binds
    /// there ("@Member", "{List}", Command.Click="Method") can be read, set or clicked.
    /// </summary>
    public class GauntletMovie : IGauntletMovie
    {
        private readonly XElement _prefab;

        internal GauntletMovie(XElement prefab, ViewModel dataSource)
        {
            _prefab = prefab;
            DataSource = dataSource;
        }

        public ViewModel DataSource { get; }

        internal object GetValue(string path)
        {
            var (target, member) = Resolve(path, false);
            return target.GetType().GetProperty(member).GetValue(target);
        }

        internal void SetValue(string path, object value)
        {
            var (target, member) = Resolve(path, false);
            var property = target.GetType().GetProperty(member);
            property.SetValue(target, Convert.ChangeType(value, property.PropertyType));
        }

        internal void Click(string path)
        {
            var (target, member) = Resolve(path, true);
            target.GetType().GetMethod(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null);
        }

        private (object, string) Resolve(string path, bool command)
        {
            var parts = path.Split('/');
            var scope = _prefab;
            object target = DataSource;
            for (var i = 0; i + 2 < parts.Length; i += 2)
            {
                scope = Own(scope).FirstOrDefault(e => (string)e.Attribute("DataSource") == "{" + parts[i] + "}")
                    ?? throw new InvalidOperationException("The prefab binds no list " + parts[i] + " for " + path);
                target = ((IList)target.GetType().GetProperty(parts[i]).GetValue(target))[int.Parse(parts[i + 1])];
            }
            var member = parts[parts.Length - 1];
            if (!Own(scope).SelectMany(e => e.Attributes()).Any(a => command
                    ? a.Name == "Command.Click" && a.Value == member
                    : a.Value == "@" + member || a.Value == "{" + member + "}"))
                throw new InvalidOperationException("The prefab has no binding for " + path);
            return (target, member);
        }

        /// <summary>The elements bound to the scope's data source: those not inside a nested DataSource.</summary>
        private static IEnumerable<XElement> Own(XElement scope) =>
            scope.Descendants().Where(e => e.Ancestors().TakeWhile(a => a != scope).All(a => a.Attribute("DataSource") == null));
    }
}

namespace TaleWorlds.MountAndBlade
{
    /// <summary>The class that SubModule.xml names; the game calls it as a module loads and runs.</summary>
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad() { }

        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot() { }

        public virtual void OnGameInitializationFinished(Game game) { }
    }

    public struct FaceGenerationParams
    {
        public int _currentHair, _curBeard, _curFaceTattoo;

        public static FaceGenerationParams Create() => new FaceGenerationParams();
    }

    /// <summary>Reads and writes the hair, beard and tattoo indexes that a body key holds.</summary>
    public static class MBBodyProperties
    {
        public static void GetParamsFromKey(ref FaceGenerationParams faceGenerationParams, BodyProperties bodyProperties, bool earsAreHidden)
        {
            faceGenerationParams._currentHair = bodyProperties.StaticProperties.Hair;
            faceGenerationParams._curBeard = bodyProperties.StaticProperties.Beard;
            faceGenerationParams._curFaceTattoo = bodyProperties.StaticProperties.Tattoo;
        }

        public static void SetHair(ref BodyProperties bodyProperties, int hair, int beard, int tattoo)
        {
            bodyProperties = new BodyProperties(new StaticBodyProperties(hair, beard, tattoo));
        }
    }
}
