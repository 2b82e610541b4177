/*
 * Motion components that forward each normalized simulation step to either one driver or a list of
 * drivers. On exit they run the base exit logic first, then invoke an optional callback with
 * themselves. AnonymousMotionDriver is the abstract receiver of those steps.
 */
using System;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Motion {

    /// <summary>
    /// Anonymous driver controller.
    /// Perform one driver.
    /// </summary>
    public class AnonymousMotion : MotionComponent {
        protected AnonymousMotionDriver driver;

        /// <summary>
        /// Optional callback, called from OnExit after base.OnExit.
        /// </summary>
        public Action<AnonymousMotion> exit;

        public AnonymousMotion() { }

        public AnonymousMotionDriver Driver {
            get { return driver; }
            set { driver = value; }
        }

        #region Hook 

        protected override void Simulate(float normalized) {
            // With no driver set, a step does nothing.
            if (driver != null) driver.Simulate(normalized);
        }

        protected override void OnExit() {
            // The base logic runs before the callback, so the callback sees the component after
            // its exit handling.
            base.OnExit();
            if (exit != null) exit(this);
        }
        
        #endregion
    }

    
    /// <summary>
    /// Anonymous driver list controller.
    /// Perform a list of drivers.
    /// </summary>
    public class AnonymousMotionList : MotionComponent {
        public Action<AnonymousMotionList> exit;
        public DynamicArray<AnonymousMotionDriver> drivers;

        public AnonymousMotionList() { }

        /// <summary>
        /// Creates the list on first access, so callers can add drivers without checking for null.
        /// </summary>
        public DynamicArray<AnonymousMotionDriver> LazyDrivers {
            get { return drivers ?? (drivers = new DynamicArray<AnonymousMotionDriver>()); }
        }

        #region Hook 

        protected override void Simulate(float normalized) {
            // A null list means nothing to drive.
            if (drivers == null) return;
            AnonymousMotionDriver driver;
            for (int i = 0; i < drivers.size; i++) {
                driver = drivers.array[i];
                // Null entries are skipped, and the remaining drivers run in index order with the
                // same normalized value.
                if (driver == null) continue;
                driver.Simulate(normalized);
            }
        }

        protected override void OnExit() {
            base.OnExit();
            if (exit != null) exit(this);
        }
        
        #endregion
    }


    /// <summary>
    /// Anonymous driver
    /// </summary>
    public abstract class AnonymousMotionDriver {

        /// <summary>
        /// Receives the value MotionComponent passes to Simulate.
        /// </summary>
        public abstract void Simulate(float normalized);

    }
}
