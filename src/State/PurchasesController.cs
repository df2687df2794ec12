using System.Xml;

namespace EvbeRo.State
{
    /// <summary>
    /// Keeps the purchase count; nothing in the game buys, so it grants nothing.
    /// </summary>
    public class PurchasesController : StateController<PurchasesController>
    {
        Purchases.State _state = new Purchases.State();

        public PurchasesController(GameState owner) : base(owner) { }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }
    }
}
