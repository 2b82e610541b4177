/*
 * Pooled pairing of a runtime building module with a list of its module points. Taking one from
 * Lazy gives it a fresh points array from its own pool. Returning it hands that array back and
 * clears both fields, so references must not be kept afterwards.
 */
using System;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class RuntimeDecorGroup : INativePoolObject
    {
        public static readonly NativeObjectPool<RuntimeDecorGroup> Lazy = new NativeObjectPool<RuntimeDecorGroup>();

        static RuntimeDecorGroup()
        {
            BRARIMEX.Factory.Initialize(() => new RuntimeDecorGroup());
        }

        public RuntimeBuildingModule module;
        public DynamicArray<ModulePointEntity> points;
        private void Reset()
        {
            module = null;
            DynamicArray<ModulePointEntity>.Lazy.ReturnNotNull(points);
            points = null;
        }
        public void OnAcquire()
        {
            points = DynamicArray<ModulePointEntity>.Lazy.Get();
        }

        public void OnReturn()
        {
            Reset();
        }
    }
}
