/*
 * Auto producer that also needs fuel: it starts only when idle, the target heap is below capacity
 * and the tank is above zero, deducting fuel before the run.
 */
namespace EvbeRo.Game
{
    public class FueledAutoProducer : AutoProducer
    {
        public TimedInteractable.FuelSource fuelSource;

        public override void TryStart()
        {
            if (!isRunning && targetHeap.Count < targetHeap.MaxCount && fuelSource.source.Value > 0)
            {
                isRunning = true;
                fuelSource.source.Value -= fuelSource.amount;
                StartCoroutine(Run());
            }
        }
    }
}
