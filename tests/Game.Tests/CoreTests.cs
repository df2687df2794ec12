/*
 * These tests check shared pieces outside a level: the object pool, the MonobehSingleton lookup
 * and the AudioEvent names. Each test drives Engine frames and asserts on the resulting hierarchy,
 * counts and values.
 */
using EvbeRo;
using EvbeRo.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CoreTests : World
    {
        [Fact]
        public void PoolHandsOutReturnsAndReuses()
        {
            var pool = new GameObject("pool").AddComponent<ObjectPool>();
            pool.sample = new GameObject("bubble");
            pool.sample.SetActive(false);
            Engine.RunFrame();

            var first = pool.Get();
            first.SetActive(true);
            var second = pool.Get();
            Assert.NotSame(first, second);
            Assert.Same(pool.transform, first.transform.parent);

            // The object is unparented first, so the check below shows that the return puts it
            // back under the pool.
            first.transform.SetParent(null);
            first.GetComponent<ObjectPool.PooledObject>().ReturnToPool();
            Engine.RunFrame();
            Assert.False(first.activeSelf);
            Assert.Same(pool.transform, first.transform.parent);
            Assert.Same(first, pool.Get());
            // The count stays 2 while both objects are in use, so pool.pool holds every object the
            // pool made, not only the free ones.
            Assert.Equal(2, pool.pool.Count);
        }

        public class Director : MonobehSingleton<Director>
        {
            public int inits;
            protected override void Init() => inits++;
        }

        [Fact]
        public void SingletonFindsSceneObjectAndInitsOnce()
        {
            Assert.Null(Director.Instance);
            var root = new GameObject("root");
            root.SetActive(false);
            var child = new GameObject("director");
            child.transform.SetParent(root.transform);
            var director = child.AddComponent<Director>();

            // Instance finds the component even while its parent is inactive.
            Assert.Same(director, Director.Instance);
            root.SetActive(true);
            Engine.RunFrame();
            Assert.Same(director, Director.Instance);
            // Neither the lookup nor the activation ran Init a second time.
            Assert.Equal(1, director.inits);

            Object.Destroy(root);
            Engine.RunFrame();
            Assert.Null(Director.Instance);
        }

        [Fact]
        public void EachChestCueKeepsItsOwnName()
        {
            // For enum members that share a value, ToString gives only one name, so two distinct
            // names show the two cues are distinct values.
            Assert.Equal(("ChestLootCounter", "ChestEpicLoot"), (AudioEvent.ChestLootCounter.ToString(), AudioEvent.ChestEpicLoot.ToString()));
        }
    }
}
