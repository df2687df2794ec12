/*
 * Payloads of the level's end for EventManager: LevelController fires Game_End and ends the level
 * as lost on Game_ForceEnd.
 */
namespace EvbeRo.Events
{
    public struct Game_End
    {
        public bool Win;

        public Game_End(bool win)
        {
            Win = win;
        }
    }

    public struct Game_ForceEnd
    {
    }

    public struct Level_Pushed
    {
    }

    public struct Loading_Complete
    {
    }

    public struct Animate_PlayButton
    {
    }
}
