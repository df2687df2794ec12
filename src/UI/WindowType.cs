/*
 * Lists the window kinds by name, with None first so that it takes value 0, the default of any
 * unset field.
 */
namespace EvbeRo.UI
{
    public enum WindowType
    { 
        None,
        AdditionalWindow,
        WinWindow,
        ChestWindow,
        FacebookConflictWindow,
        RetryLevelWindow,
        PauseWindow,
        PlayWindow,
        SettingsWindow,
        ShopWindow,
        LastLevelWindow,
        LevelFailedWindow,
        LevelExitWindow,
        FacebookSuccessSyncWindow,
        NewUpdateWindow,
        EnterNameWindow,
        LoadingWindow,
    }
}
