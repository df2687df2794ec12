using System;

namespace EvbeRo.State
{
    public class VersionController : StateController<VersionController>
    {
        public VersionController(GameState owner) : base(owner) { }

        public void CheckMigrate()
        {
            throw new NotImplementedException();
        }
    }
}
