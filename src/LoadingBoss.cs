/*
 * Runs the loading screen. For level 0 it spawns a cut scene prefab named after the location, then
 * it shows one random background and loads the scene named by LoadingController. An asynchronous
 * load holds activation until Unity reports 0.9 progress and the cut scene animation has stopped.
 * It then shows the LoadingWindow and lets the scene activate. SwitchScene is a separate path that
 * activates the pending load once it reaches the same hold point.
 */
using System.Collections;
using System.Linq;
using EvbeRo.State;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EvbeRo.State.Common;
using System;
using EvbeRo.UI;

namespace EvbeRo
{
    public class LoadingBoss : CommonStarter<LoadingBoss>
    {
        public Image progressBar;
        public TMP_Text text;

        public Transform backs;
        AsyncOperation operation;
        GameObject cutScene;

        protected override void Start()
        {
            // The cut scene is loaded only for level number 0; if no resource exists at the path,
            // cutScene stays null and loading goes on without it.
            if (StateController<ProgressController>.Instance.LevelId.Level == 0)
            {
                LevelId lvlId = StateController<ProgressController>.Instance.LevelId;
                State.LocationInfo info = StateController<ConfsController>.Instance.FindLocationInfo(lvlId);
                string path = string.Format("CutScenes/CutScene_{0}", info.Name);

                cutScene = Resources.Load<GameObject>(path);
                if(cutScene != null)
                {
                    cutScene = Instantiate(cutScene, transform);
                }
            }
            
            
            GoToScene();
        }

        public void GoToScene()
        {
            SelectBack();
            string sceneName = StateController<LoadingController>.Instance.SceneName;
            // Reloading the already active scene takes the synchronous path, so the cut scene is
            // not played and the bar is not updated.
            if (SceneManager.GetActiveScene().name != sceneName)
            {
                StartCoroutine(LoadAsync(sceneName, false));
            }
            else
            {

                SceneManager.LoadScene(sceneName);
            }
        }


        IEnumerator LoadAsync(string sceneName, bool allowActivation)
        {
            
            Animation anim = null;
            if (cutScene != null)
            {
                anim = cutScene.GetComponent<Animation>(); 
                if (anim != null)
                {
                    anim.Play(); 
                }
            }
            
            operation = SceneManager.LoadSceneAsync(sceneName,LoadSceneMode.Single);
            operation.allowSceneActivation = allowActivation;

            // While allowSceneActivation is false, Unity holds progress at 0.9 and isDone stays
            // false, so the loop runs until activation is allowed and any animation has finished.
            while (!operation.isDone || (anim != null && anim.isPlaying))
            {
                
                if (progressBar != null)
                {
                    // Dividing by 0.9 makes the bar full at the hold point; for example, progress
                    // 0.45 gives fillAmount 0.5.
                    progressBar.fillAmount = Mathf.Clamp01(operation.progress / 0.9f);
                }

                if (operation.progress >= 0.9f)
                {
                    if(anim == null || !anim.isPlaying)
                    {
                        // The loading window covers the switch and fires Loading_Complete in
                        // the new scene.
                        WindowManager.ShowWindowImmediate<LoadingWindow>();
                        operation.allowSceneActivation = true;
                    }
                }


                yield return null;
            }
        }
        private void SelectBack()
        {
            var backgrounds = backs.GetComponentsInChildren<Image>();
            if (backgrounds == null || backgrounds.Length == 0)
                return;
            foreach (var background in backgrounds)
                background.gameObject.SetActive(false);
            // The integer Random.Range excludes its upper bound, so the index is always within the
            // found images.
            backgrounds[UnityEngine.Random.Range(0, backgrounds.Length)].gameObject.SetActive(true);
        }
        
        public void SwitchScene()
        {
            if (operation != null)
            {
                StartCoroutine(WaitingScene());
            }
        }

        private IEnumerator WaitingScene()
        {
            // Waits until progress reaches the 0.9 hold point, where the ratio becomes 1.
            while (operation.progress / 0.9f != 1)
            {
                yield return null;
            }

            operation.allowSceneActivation = true;
        }
    }
}
