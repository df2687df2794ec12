/*
 * Sets up the main menu scene. On start it hides the interface blocker and initializes whichever
 * menu widgets exist among its children. It then reports the screen to analytics and waits for
 * Loading_Complete to switch on a tutorial child chosen from the current level's configuration.
 * The subscription made in Start is removed in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.State.Common;
using EvbeRo.UI;

namespace EvbeRo
{
public class MainMenuController : CommonStarter<MainMenuController> {
    
    public GameObject InterfaceBlocker;


    protected override void Start()
    {
        base.Start();
        // Called without an argument, so blocked is false and the blocker object is deactivated,
        // leaving the menu interactive.
        BlockInterface();

        // Each widget is optional: GetComponentInChildren without the includeInactive flag finds
        // it only on an active object, and Init is skipped when none is found.
        LivesWidget livesWidget = GetComponentInChildren<LivesWidget>();
        if (livesWidget != null)
        {
            livesWidget.Init();
        }
    
        PlayButtonWidget playButtonWidget = GetComponentInChildren<PlayButtonWidget>();
        if (playButtonWidget != null)
        {
            playButtonWidget.Init();
        }
        
        ChapterChestWidget chapterChestWidget = GetComponentInChildren<ChapterChestWidget>();
        if(chapterChestWidget!=null)
        {
            chapterChestWidget.Init();
        }  

        CoinsWidget coinsWidget = GetComponentInChildren<CoinsWidget>();
        if(coinsWidget!=null)
        {
            coinsWidget.Init();
        }
        
         EventManager.Subscribe<Loading_Complete>(this, SceneShown);
        
        StateController<AnalyticsController>.Instance.CustomEvent("ScreenShown", new Dictionary<string, object>{
            {"screen", "MainMenu" }
        });

    }

    public void SceneShown(Loading_Complete e)
    {
        LevelId levelId = StateController<ProgressController>.Instance.LevelId;
        LevelInfo info = StateController<ConfsController>.Instance.FindLevelInfo(levelId);
        // A level's one-shot tutorial takes priority and returns early, but only while
        // levelJustCompleted.MenuTutorOnce is set; otherwise the regular MenuTutor name is tried.
        if (info != null && !string.IsNullOrEmpty(info.MenuTutorOnce) && StateController<ProgressController>.Instance.levelJustCompleted.MenuTutorOnce)
        {
            // The configured name must match a child path under this transform, because the result
            // of Find is used without a check.
            transform.Find(info.MenuTutorOnce).gameObject.SetActive(true);
            return;
        }

        if (info  != null && !string.IsNullOrEmpty(info.MenuTutor))
        {
            transform.Find(info.MenuTutor).gameObject.SetActive(true);
        }
        
    }
    
    
    private void OnDisable()
    {
        EventManager.Unsubscribe<Loading_Complete>(SceneShown);
    }
    

    public void OnSettingsClicked()
    {
        WindowManager.ShowWindow<SettingsWindow>();
    }

    public void BlockInterface(bool blocked=false)
    {
        InterfaceBlocker.SetActive(blocked);    
    }
}
}
