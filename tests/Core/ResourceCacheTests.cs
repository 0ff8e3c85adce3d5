/*
 * Points Resources at a fresh temp folder holding Data/greeting.txt. It then checks that
 * ResourceCache keeps returning the first loaded TextAsset after the file changes on disk. Dispose
 * clears every cache scope and deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Core
{
    public class ResourceCacheTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps each test's folder separate.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "pangolin-resources-" + Guid.NewGuid().ToString("N"));

        public ResourceCacheTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "Data"));
            File.WriteAllText(Path.Combine(root, "Data", "greeting.txt"), "hello");
            EngineLoop.Reset();
            Resources.RootPath = root;
        }

        public void Dispose()
        {
            ResourceCache.ClearAllScopes();
            Resources.RootPath = null;
            EngineLoop.Reset();
            Directory.Delete(root, true);
        }

        [Fact]
        public void ADataAssetIsLoadedOnceAndHandedBackFromTheCache()
        {
            var first = ResourceCache.Load<TextAsset>("Data/greeting");
            File.WriteAllText(Path.Combine(root, "Data", "greeting.txt"), "changed");
            // The engine reads the folder again after the reset, so only the cache can still hold
            // "hello".
            EngineLoop.Reset(); // the engine itself reads the folder again

            Assert.Equal("hello", first.text);
            Assert.Same(first, ResourceCache.Load<TextAsset>("Data/greeting"));
            // An empty path yields null.
            Assert.Null(ResourceCache.Load<TextAsset>(""));
        }
    }
}
