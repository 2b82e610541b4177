/*
 * Per-frame UI service that pairs a window registry with a GameQueue and advances the queue on
 * each OnUpdate call. The parameterless constructor, which the lazily created Mono instance also
 * uses, takes the shared WindowRegistry.Mono.
 */
using System;
using Brineria.Collections;

namespace Brineria.UI
{
    public class WindowSystem: RuntimeComponent, IDisposable
    {
        static WindowSystem _mono;


        //

        protected WindowRegistry registry;

        protected GameQueue queue;


        //

        public WindowSystem(): this(WindowRegistry.Mono) { }

        public WindowSystem(WindowRegistry registry): base(true)
        {
            this.registry = registry;

            // Each system owns a fresh queue, while the registry may be shared.
            this.queue = new GameQueue();
        }


        //

        public static WindowSystem Mono
        {
            get { return _mono ?? (_mono = new WindowSystem()); }
        }


        //

        public WindowRegistry Registry
        {
            get { return this.registry; }
        }

        public GameQueue Queue
        {
            get { return this.queue; }
        }


        //

        public void OnUpdate()
        {
            this.queue.Update();
        }
    }
}
