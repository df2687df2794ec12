using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from an empty engine world and its own persistent data folder.
    /// </summary>
    public abstract class World : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "evbero-tests", Guid.NewGuid().ToString("N"));

        protected World()
        {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            Engine.Reset();
        }

        /// <summary>Runs frames until done holds (a network answer may take a moment).</summary>
        protected static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++) { Engine.RunFrame(); Thread.Sleep(i < 100 ? 0 : 5); }
            Assert.True(done());
        }

        public virtual void Dispose()
        {
            // The level's hotel is kept in a static field of the game's HotelConfig.
            UnityEngine.Object.DestroyImmediate(EvbeRo.Game.HotelConfig.Instance);
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
