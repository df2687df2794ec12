/*
 * Scene singleton for cutscenes. It marks the level as not playing on start. When End is called,
 * it logs an analytics event and leaves the scene. If the active scene is the current level's
 * intro scene, play moves on to that level's scene; otherwise the game returns to the menu.
 */
namespace EvbeRo.Game {
    using EvbeRo.State;
    using EvbeRo.State.Common;
    using EvbeRo.UI;
    using System.Collections.Generic;
    using UnityEngine.SceneManagement;
    using UnityEngine;

    public class CutsceneController : MonobehSingleton<CutsceneController> {
        public void CallEnterName() {
            WindowManager.ShowWindow<EnterNameWindow>();
        }

        public void Start() {
            CommonStarter<LevelController>.Instance.IsPlaying = false;
        }

        /// <summary>
        /// End acts only on its first call, so repeated calls neither log twice nor change scene
        /// twice.
        /// </summary>
        private bool endOnce = false;
        public void End() {
            if (endOnce) {
                return;
            }
            endOnce = true;
            
            LevelId levelId = StateController<ProgressController>.Instance.LevelId;
            LevelInfo currentLevelInfo = StateController<ConfsController>.Instance.FindLevelInfo(levelId);

            var currentSceneName = SceneManager.GetActiveScene().name;
            
            StateController<AnalyticsController>.Instance
                .CustomEvent("CutsceneEnd", new Dictionary<string, object>() { { "cutscene_name", currentSceneName }});
            
            if (currentLevelInfo != null && currentLevelInfo.IntroScene == currentSceneName)
            {
                StateController<ScenesController>.Instance.GoToScene(currentLevelInfo.SceneName, true);
            }
            else {
                StateController<ScenesController>.Instance.ToMenu();
            }
        }
    }
}
