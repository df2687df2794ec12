using System;

namespace EvbeRo.State
{
    public class ScenesController : StateController<ScenesController>
    {
        public ScenesController(GameState owner) : base(owner) { }

        public void GoToScene(string sceneName, bool withLoading)
        {
            throw new NotImplementedException();
        }

        public void ToMenu()
        {
            throw new NotImplementedException();
        }
    }
}
