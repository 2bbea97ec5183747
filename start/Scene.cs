// The scene that Unity would load: one object holding the main component, its serialized
// fields set as the scene sets them.
using System;
using PRIDALIN.ArenaStars;
using UnityEngine;

namespace ArenaStarsStart {
    public static class Scene {
        /// <summary>The game's fixed web address, mapped by the engine stand-in's setting.</summary>
        public const string GameWebAddress = "https://as.arena-game.example";

        public static void PointWebAddressAtStandInServer() {
            if (Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT") == null) {
                string port = Environment.GetEnvironmentVariable("ARENA_WEB_PORT") ?? "5080";
                Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", GameWebAddress + "=http://127.0.0.1:" + port);
            }
        }

        /// <summary>
        /// Builds the scene's objects and returns the main component. Assets.Register runs before
        /// any of the Resources.Load calls below, and the cameras and diorama exist before the main
        /// object that references them.
        /// </summary>
        public static ArenaStars Build() {
            Assets.Register();
            new GameObject("Main Camera").AddComponent<Camera>();
            Camera battleCamera = new GameObject("Battle Camera").AddComponent<Camera>();
            // At (0, 12, -12) and pitched 45 degrees down, the camera's forward ray drops 12 while
            // it advances 12, so it looks straight at the origin.
            battleCamera.transform.position = new Vector3(0f, 12f, -12f);
            battleCamera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);

            GameObject diorama = new GameObject("Diorama");
            diorama.AddComponent<Renderers>();
            Animator dioramaAnimator = diorama.AddComponent<Animator>();

            GameObject main = new GameObject("ArenaStars");
            // The holder stays inactive while its components are added and their fields are
            // assigned. In Unity, this means Awake and OnEnable of ArenaStars and GameDef run only
            // when the object is activated at the end, with every reference already in place.
            main.SetActive(false);
            ArenaStars game = main.AddComponent<ArenaStars>();
            game.battleCamera = battleCamera;
            game.diorama = diorama;
            game.dioramaAnimator = dioramaAnimator;
            game.gameDef = BuildGameDef(main);
            game.unitPrefab = Resources.Load<UnitAvatar>("UnitAvatar");
            game.enginePrefab = Resources.Load<EngineAvatar>("EngineAvatar");
            game.projectilePrefab = Resources.Load<ProjectileAvatar>("ProjectileAvatar");
            game.propPrefab = Resources.Load<PropAvatar>("PropAvatar");
            game.arenaPrefab = Resources.Load<Arena>("Arena");
            game.tutorialUnitPrefab = Resources.Load<TutorialUnit>("TutorialUnit");
            main.SetActive(true);
            return game;
        }

        /// <summary>The settings asset's references to prefabs and atlases; its values are its own defaults.</summary>
        static GameDef BuildGameDef(GameObject holder) {
            GameDef gameDef = holder.AddComponent<GameDef>();
            // Adds one entry for each value of ePrefabEffectType. Each prefab is loaded from
            // Effects/ plus the value's name, so a value named Hit would load Effects/Hit, and
            // each gets a lifetime of 1.
            foreach (ePrefabEffectType type in Enum.GetValues(typeof(ePrefabEffectType))) {
                gameDef.prefabEffects.Add(new PrefabEffects {
                    type = type,
                    prefab = Resources.Load<PrefabEffect>("Effects/" + type),
                    lifeTime = 1f
                });
            }
            gameDef.tracerPrefab = Resources.Load<TracerEffect>("Effects/Tracer");
            gameDef.uiAtlas = Resources.Load<UIAtlas>("UI/UIAtlas");
            gameDef.chestAtlas = Resources.Load<UIAtlas>("UI/ChestAtlas");
            return gameDef;
        }
    }
}
